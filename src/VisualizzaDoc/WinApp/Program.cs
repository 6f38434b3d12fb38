using System;
using System.Windows.Forms;

namespace Braranex.VisualizzaDoc.WinApp
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            MyApp.Initialize("Aves - Visualizzazione documenti");
            try
            {
                Application.Run(new MainHiddenForm());
            }
            catch (ObjectDisposedException)
            {
                // Mono: il form chiuso da Application.Exit durante il caricamento non può essere mostrato
            }
            MyApp.Dispose();
        }
    }
}
