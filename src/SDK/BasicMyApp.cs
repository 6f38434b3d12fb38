using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace Braranex.SDK
{
    /// <summary>
    /// Application services shared by the tools: title, log, message boxes and the Aves
    /// program folder.
    /// </summary>
    public class BasicMyApp
    {
        protected BasicMyApp() { }

        public static string AppTitle { get; private set; }

        public static Log Logs { get; private set; }

        /// <summary>
        /// Cartella dei programmi di Aves (impostazione "AvesProgDirectoryPath" del file di
        /// configurazione); se vuota, la cartella del programma
        /// </summary>
        public static string AvesProgDirectoryPath
        {
            get
            {
                string path = ConfigurationManager.AppSettings["AvesProgDirectoryPath"];
                return path.IsEmpty() ? AppDomain.CurrentDomain.BaseDirectory : path;
            }
        }

        /// <summary>
        /// Imposta il titolo dei messaggi e apre il log "Logs/&lt;programma&gt;.log" nella
        /// cartella del programma
        /// </summary>
        public static void Initialize(string title)
        {
            AppTitle = title;
            string exeName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
            Logs = new Log(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", exeName + ".log"));
        }

        public static void ShowInfoMessage(string message)
        {
            MessageBox.Show(message, AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowAlertMessage(string message)
        {
            MessageBox.Show(message, AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void Dispose()
        {
            Logs.Dispose();
        }
    }
}
