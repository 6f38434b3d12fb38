using System;

namespace Braranex.Aves.RemoteTasks.LegacyTools
{
    /// <summary>
    /// Nessun file di input valido fra i parametri della riga di comando
    /// </summary>
    public class LegacyToolInputFileNotFoundException : Exception
    {
        public LegacyToolInputFileNotFoundException() : base("Il file di input specificato non esiste") { }
    }
}
