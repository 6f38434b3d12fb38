using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Braranex.Aves.RemoteTasks.LegacyTools.Utils
{
    public static class CompatibilityModeUtils
    {
        /// <summary>
        /// Avvia il vecchio VisualizzaDoc.exe della cartella indicata con gli argomenti forniti
        /// </summary>
        public static void ExecVisualizzaDoc(string directoryPath, string[] args)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(directoryPath, "VisualizzaDoc.exe"),
                string.Join(" ", args.Select(arg => arg.Contains(" ") ? "\"" + arg + "\"" : arg)));
            startInfo.UseShellExecute = false;

            Process.Start(startInfo);
        }
    }
}
