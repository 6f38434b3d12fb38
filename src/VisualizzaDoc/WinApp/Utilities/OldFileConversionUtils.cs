using System;
using System.IO;

namespace Braranex.VisualizzaDoc.WinApp.Utilities
{
    public static class OldFileConversionUtils
    {
        /// <summary>
        /// Cerca l'archivio con il vecchio nome (lo stesso percorso senza ".zip") e, se esiste,
        /// gli dà il nuovo nome
        /// <para />true: archivio rinominato; false senza eccezione: nessun archivio con il vecchio
        /// nome; false con eccezione: conversione fallita
        /// </summary>
        public static bool TryToCorrectInexistentFile(string newArchivePath, string archiveName,
            string tempDirPath, Version avesVersion, out Exception exception)
        {
            exception = null;
            try
            {
                string oldArchivePath = Path.ChangeExtension(newArchivePath, null);
                if (!File.Exists(oldArchivePath))
                    return false;

                File.Move(oldArchivePath, newArchivePath);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }
    }
}
