namespace Braranex.Aves.RemoteTasks.LegacyTools.Utils
{
    /// <summary>
    /// Il processo di Aves a cui inviare la richiesta e il tipo del processo che l'ha fatta
    /// </summary>
    public class LegacyToolParentProcessInfo
    {
        public enum ProcessTypes
        {
            Aves,
            /// <summary>Programma Abal eseguito da Aves</summary>
            Abal
        }

        public bool ProcessIsAvailable { get; set; }

        public ProcessTypes ProcessType { get; set; }

        /// <summary>
        /// ID del processo di Aves
        /// </summary>
        public int AvesProcessID { get; set; }
    }
}
