namespace Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc
{
    /// <summary>
    /// Holds the switches read from the command line. Every flag defaults to false, the parent PID
    /// stays null unless given or picked in test mode, and the input path stays null until a
    /// matching argument is found.
    /// </summary>
    class AppParameters
    {
        /// <summary>
        /// Esecuzione in modalità console
        /// <para />Default: false
        /// </summary>
        public bool ConsoleMode { get; set; }

        /// <summary>
        /// Esecuzione in modalità test
        /// <para />Default: false
        /// </summary>
        public bool TestMode { get; set; }

        /// <summary>
        /// ID del processo genitore 
        /// <para />Valorizzato in modalità test
        /// </summary>
        public int? ParentProcessID { get; set; }

        /// <summary>
        /// Dettermina se il gestionale è in esecuzione su un client
        /// di Terminal Server
        /// <para />Default: false
        /// </summary>
        public bool ExecOnTerminalClient { get; set; }

        /// <summary>
        /// Percorso del file di input
        /// </summary>
        public string InputFilePath { get; set; }
    }
}
