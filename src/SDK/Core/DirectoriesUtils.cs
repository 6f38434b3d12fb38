using System;
using System.IO;

namespace Aves.Net.Tools.SDK.Core
{
    public static class DirectoriesUtils
    {
        public enum NotExistentDirectoryNameIdentifiers
        {
            /// <summary>Il prefisso seguito da un indice di sette cifre: 0000001, 0000002, ...</summary>
            BySevenDigitIndex
        }

        /// <summary>
        /// Elimina la cartella con il suo contenuto; false se non è stata eliminata
        /// </summary>
        public static bool TryToDelete(string directoryPath)
        {
            try
            {
                Directory.Delete(directoryPath, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Il primo nome, formato dal prefisso e dall'identificativo, che non corrisponde ad una
        /// cartella esistente nella cartella indicata
        /// </summary>
        public static string GetNotExistentDirectoryName(string parentDirectoryPath, string prefix,
            NotExistentDirectoryNameIdentifiers identifier)
        {
            for (int index = 1; ; index++)
            {
                string name = prefix + index.ToString("0000000");
                if (!Directory.Exists(PathsUtils.CombineWinPath(parentDirectoryPath, name)))
                    return name;
            }
        }
    }
}
