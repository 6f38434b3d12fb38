using System;
using System.IO;
using System.Text;

namespace Aves.Net.Tools.SDK.Core
{
    public static class AvesUtils
    {
        public static class File
        {
            /// <summary>
            /// Codifica dei file di righe "@" scambiati con Aves
            /// </summary>
            private static readonly Encoding TerminalFileEncoding = Encoding.GetEncoding(1252);

            public static StreamReader OpenTerminalFile(string filePath)
            {
                return new StreamReader(filePath, TerminalFileEncoding);
            }

            public static void WriteAllTextOnTerminalFile(string filePath, string text)
            {
                System.IO.File.WriteAllText(filePath, text, TerminalFileEncoding);
            }
        }

        public static class App
        {
            /// <summary>
            /// La versione nel formato delle righe "@VERS" e "@VERSIONE": tutte le parti, oppure
            /// solo le prime due
            /// </summary>
            public static string GetAvesTerminalFormatVersion(Version version, bool fullVersion)
            {
                return version.ToString(fullVersion ? 4 : 2);
            }
        }
    }
}
