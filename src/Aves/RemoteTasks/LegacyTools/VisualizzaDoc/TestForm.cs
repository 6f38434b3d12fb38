/*
 * Test-mode dialog listing running processes whose lower-cased name matches either of two fixed
 * names, with each Process object kept in its list item's Tag. The confirmed choice is exposed
 * through SelectedProcess. Main reads SelectedProcess.Id only after ShowDialog returns OK, which
 * the button handler sets after storing the selection.
 */
using System;
using System.Windows.Forms;
using Braranex.SDK;

namespace Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc
{
    public partial class TestForm : Form
    {
        private System.Diagnostics.Process _SelectedProcess;
        public System.Diagnostics.Process SelectedProcess
        {
            get { return _SelectedProcess; }
        }

        public TestForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the list before refilling it, so the refresh link never duplicates entries; the
        /// debugging-host variant gets a suffix in its label.
        /// </summary>
        private void LoadProcessesList()
        {
            this.ProcsList.Items.Clear();

            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process process in processes)
            {
                // Under Mono the name is read only when asked, and throws for a process that has
                // ended since the list was taken: that process is left out.
                string name;
                try { name = process.ProcessName.ToLower(); }
                catch (InvalidOperationException) { continue; }

                if (name == "avesnet")
                {
                    ListViewItem proc = this.ProcsList.Items.Add(process.Id.ToString());
                    proc.Tag = process;
                }
                else
                    if (name == "avesnet.vshost")
                    {
                        ListViewItem proc = this.ProcsList.Items.Add(process.Id.ToString() +
                            " (Debug su Visual Studio)");
                        proc.Tag = process;
                    }
            }

            // When anything matched, the first entry is selected and focused, so the button works
            // without a click.
            if (this.ProcsList.Items.Count > 0)
            {
                this.ProcsList.Items[0].Selected = true;
                this.ProcsList.Focus();
            }
        }

        private void TestForm_Load(object sender, EventArgs e)
        {
            // DialogResult None keeps the modal dialog open until the button sets OK.
            this.DialogResult = DialogResult.None;

            this.LoadProcessesList();
        }

        private void UseSelectedAvesBtn_Click(object sender, EventArgs e)
        {
            // Without a selection, only a message appears and the dialog stays open.
            if (this.ProcsList.SelectedItems.Count == 0)
            {
                BasicMyApp.ShowInfoMessage("Selezionare un processo per continuare");
                return;
            }

            _SelectedProcess = (System.Diagnostics.Process)this.ProcsList.SelectedItems[0].Tag;

            // Setting DialogResult on a modal form closes it, and ShowDialog then returns OK to
            // Main.
            this.DialogResult = DialogResult.OK;
        }

        private void UpdateProcsListLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.LoadProcessesList();
        }
    }
}
