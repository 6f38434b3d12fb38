using System;
using System.Linq;

namespace Aves.Net.Tools.SDK.Core
{
    public static class ApplicationsUtils
    {
        /// <summary>
        /// Gli argomenti della riga di comando in un'unica stringa, senza il percorso del programma
        /// </summary>
        public static string GetFullCommandLine()
        {
            return string.Join(" ", Environment.GetCommandLineArgs().Skip(1));
        }
    }
}
