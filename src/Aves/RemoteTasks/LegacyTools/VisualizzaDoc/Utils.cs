using System;
using System.IO;
using Braranex.SDK;

namespace Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc
{
    public static class Utils
    {
        /// <summary>
        /// Realizza una serie di controlli sul valore fornito nel paramtero "path"
        /// onde appurare che si tratti di un percorso valido
        /// </summary>
        public static bool IsValidInputFilePath(string path)
        {
            if (path.IsEmpty())
                return false;

            // The condition needs both characters at index 0, which cannot happen, so it never
            // returns false here.
            if (path.IndexOf("\\") == 0 && path.IndexOf('/') == 0)
                return false;

            try
            {
                // The path is checked trimmed, but the caller builds the FileInfo from the
                // untrimmed argument.
                path = path.Trim();
                FileInfo pathFile = null;
                try
                {
                    pathFile = new FileInfo(path);
                    if (!pathFile.Exists)
                        return false;
                }
                catch (Exception) { return false; }

                #region Verifica estensioni

                string pathUPPER = path.ToUpper();

                // Only existing files ending in .AVE, .TXT or .TMP are accepted, in any case.
                if (pathUPPER.EndsWith(".AVE") || pathUPPER.EndsWith(".TXT") || pathUPPER.EndsWith(".TMP"))
                    return true;

                return false;

                #endregion
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
