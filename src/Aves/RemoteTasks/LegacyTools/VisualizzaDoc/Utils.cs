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

            // A path that begins with a backslash, or with a slash where that is not the directory
            // separator, is rejected.
            if (path.IndexOf("\\") == 0 || (path.IndexOf('/') == 0 && Path.DirectorySeparatorChar != '/'))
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
