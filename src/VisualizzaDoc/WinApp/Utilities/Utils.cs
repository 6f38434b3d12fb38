using System;

namespace Braranex.VisualizzaDoc.WinApp.Utilities
{
    public static class Utils
    {
        /// <summary>
        /// La versione di Aves del parametro "@VERS" del file di input; null se non è valida
        /// </summary>
        public static Version GetAvesVersionFromInputFileFormat(string value)
        {
            Version version;
            return Version.TryParse(value.Trim(), out version) ? version : null;
        }
    }
}
