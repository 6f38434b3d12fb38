/*
 * Deletes a file while swallowing every failure, so the caller only learns whether a file was
 * actually removed. A missing file and a null path both give false.
 */
using System;
using System.IO;

namespace Aves.Net.Tools.SDK.Core
{
    public static class FilesUtils
    {
        /// <summary>
        /// Elimina il file, se esiste; false se non è stato eliminato
        /// </summary>
        public static bool TryToDelete(string filePath, bool removeReadOnlyAttribute = false)
        {
            try
            {
                if (!File.Exists(filePath))
                    return false;

                // Setting the attributes to Normal clears ReadOnly, because File.Delete refuses a
                // read-only file.
                if (removeReadOnlyAttribute)
                    File.SetAttributes(filePath, FileAttributes.Normal);

                File.Delete(filePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
