/*
 * Modeless status window with a bold message and a smaller detail line below it, and no title-bar
 * buttons, so code closes it rather than the user. ReportProgress and ReportError differ only in
 * text colour. Both repaint at once and can then hold the message on screen for a minimum time
 * while still pumping window messages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Braranex.VisualizzaDoc.WinApp
{
    /// <summary>
    /// Finestra di avanzamento: titolo, messaggio e dettaglio
    /// </summary>
    public class ProgressDialog : Form
    {
        private readonly Label messageLabel = new Label();
        private readonly Label detailLabel = new Label();

        public ProgressDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(380, 90);

            messageLabel.Dock = DockStyle.Top;
            messageLabel.Height = 45;
            messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            messageLabel.Font = new Font(Font, FontStyle.Bold);
            detailLabel.Dock = DockStyle.Fill;
            detailLabel.TextAlign = ContentAlignment.TopCenter;
            // Docked controls are laid out from the last added. Adding the Fill label first lets
            // the Top label claim its 45 pixels before the detail label fills what remains.
            // Reversing the order would let the detail label cover the whole area.
            Controls.Add(detailLabel);
            Controls.Add(messageLabel);
        }

        public void Show(IWin32Window owner, bool topMost, bool showInTaskbar)
        {
            // Both flags are set before Show, so the window appears with them already in effect.
            TopMost = topMost;
            ShowInTaskbar = showInTaskbar;
            Show(owner);
        }

        /// <summary>
        /// Mostra il messaggio, per almeno i secondi indicati; un titolo null lascia quello attuale
        /// </summary>
        public void ReportProgress(string title, string message, string detail, int seconds = 0)
        {
            Report(title, message, detail, SystemColors.ControlText, seconds);
        }

        public void ReportError(string title, string message, string detail, int seconds)
        {
            Report(title, message, detail, Color.DarkRed, seconds);
        }

        private void Report(string title, string message, string detail, Color color, int seconds)
        {
            if (title != null)
                Text = title;
            messageLabel.Text = message;
            messageLabel.ForeColor = color;
            detailLabel.Text = detail;
            // Paints the new text at once, because the caller may keep the UI thread busy
            // afterwards.
            Refresh();

            // A zero or negative seconds value skips the wait. With 3, the loop runs about 60
            // times at 50 ms, and DoEvents keeps the window painting and responsive meanwhile.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
