using System.IO;
using Braranex.SDK;
using Braranex.VisualizzaDoc.WinApp.My;

namespace Braranex.VisualizzaDoc.WinApp
{
    class MyApp : BasicMyApp
    {
        private static ProgressDialog progressDialog;

        /// <summary>
        /// In modalità console non vengono mostrati messaggi
        /// </summary>
        public static bool ConsoleMode { get; private set; }

        public static void EnableConsoleMode()
        {
            ConsoleMode = true;
        }

        public static string FullAppTitle
        {
            get { return AppTitle + " v." + MyProject.Application.Info.Version; }
        }

        /// <summary>
        /// Cartella delle cartelle temporanee di estrazione dei documenti
        /// </summary>
        public static string AppTempDirPath
        {
            get { return Path.Combine(Path.GetTempPath(), "VisualizzaDoc"); }
        }

        /// <summary>
        /// Cartella del programma, dove si trovano sendmail.exe e mail.txt
        /// </summary>
        public static string AppWorkingDirectory
        {
            get { return MyProject.Application.Info.DirectoryPath; }
        }

        public static ProgressDialog ProgressDialog
        {
            get { return progressDialog ?? (progressDialog = new ProgressDialog()); }
        }
    }
}
