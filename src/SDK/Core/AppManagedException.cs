using System;

namespace Aves.Net.Tools.SDK.Core
{
    /// <summary>
    /// Errore previsto: il messaggio per il cliente e quello per il log
    /// </summary>
    public class AppManagedException : Exception
    {
        public string CustomerErrorMessage { get; private set; }

        public string InternalErrorMessage { get; private set; }

        public AppManagedException(string customerErrorMessage, string internalErrorMessage = null)
            : base(internalErrorMessage ?? customerErrorMessage)
        {
            CustomerErrorMessage = customerErrorMessage;
            InternalErrorMessage = internalErrorMessage ?? customerErrorMessage;
        }
    }
}
