/*
 * Tests the newer VisualizzaDoc program as a separate mono process. An avesnet process from
 * Runs.StartAves receives the requests, and the text that Runs.StopAves returns is searched for
 * each request type and field. Other tests call the program's private ParseInputFile through
 * reflection, to pin down which request an input file becomes and how its lines are read, and they
 * check Utils.IsValidInputFilePath directly. Every test gets its own work folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Braranex.Aves.RemoteTasks.LegacyTools.DTOs.Requests;
using Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc;
using Xunit;

namespace VisualizzaDoc.Tests
{
    /// <summary>
    /// The newer VisualizzaDoc, which hands the request to the running Aves over WCF
    /// </summary>
    public class RemoteTasksVisualizzaDocTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh folder.
        /// </summary>
        readonly string work = Runs.NewWorkDir();

        string ShowInput()
        {
            // The asserts in ShowArchiveGoesToTheAvesOfThePid map each line: @PERC to
            // BaseArchiviationPath, @DATA to SubFolderName, @NOMD to ArchiveName and @VERS to
            // AvesVersion. @AVES=LOCALE sets ExecOnTerminalServerClient.
            return Runs.WriteInput(work, "show.ave", "@PERC=C:\\Archivio\\", "@DATA=2026", "@NOMD=FATT0001.PDF", "@VERS=3.2.0.15", "@AVES=LOCALE");
        }

        [Fact]
        public void ShowArchiveGoesToTheAvesOfThePid()
        {
            Process aves = Runs.StartAves(work);
            try
            {
                // The /PID= switch names the avesnet process to use instead of looking for one
                // among the ancestors.
                Runs.Run(work, "mono", Runs.NewProgram, "/PID=" + aves.Id, ShowInput());
            }
            finally
            {
                // Stopping in finally keeps the avesnet process from outliving the test, and it is
                // StopAves that returns the recorded requests.
                string requests = Runs.StopAves(aves);
                Assert.Contains("ShowArchive", requests);
                Assert.Contains("ExecOnTerminalServerClient=True", requests);
                Assert.Contains("BaseArchiviationPath=C:\\Archivio\\", requests);
                Assert.Contains("SubFolderName=2026", requests);
                Assert.Contains("ArchiveName=FATT0001.PDF", requests);
                Assert.Contains("AvesVersion=3.2.0.15", requests);
            }
        }

        [Fact]
        public void MailAndDeleteRequestsGoToAves()
        {
            string mail = Runs.WriteInput(work, "mail.txt", "@PERC=C:\\Archivio\\", "@DATA=2026", "@NOME=FATT0001.PDF", "@MAIL=mario.rossi@example.it", "@OGGE=Fattura 1");
            string delete = Runs.WriteInput(work, "canc.tmp", "@PERC=C:\\Archivio\\", "@DATA=2026", "@CANC=FATT0001");
            Process aves = Runs.StartAves(work);
            string requests;
            try
            {
                // The switch is also accepted as lowercase "-pid=" and after the input path, as
                // the next run shows.
                Runs.Run(work, "mono", Runs.NewProgram, "-pid=" + aves.Id, mail);
                Runs.Run(work, "mono", Runs.NewProgram, delete, "/PID=" + aves.Id);
            }
            finally
            {
                // The requests are captured in finally, but they are checked after it, so only
                // when both runs completed.
                requests = Runs.StopAves(aves);
            }

            Assert.Contains("SendArchiveViaMail", requests);
            Assert.Contains("Recipients=mario.rossi@example.it", requests);
            Assert.Contains("Subject=Fattura 1", requests);
            Assert.Contains("DeleteArchive", requests);
            // The trailing newline makes the match exact, so "ArchiveName=FATT0001.PDF" from the
            // mail request cannot satisfy it.
            Assert.Contains("ArchiveName=FATT0001\n", requests);
        }

        [Fact]
        public void AvesIsFoundAsParentOrAsParentOfAnAbalProgram()
        {
            string input = ShowInput();
            string aves = Path.Combine(Runs.Bin, "avesnet");
            string avesProgram = Path.Combine(Runs.Bin, "avesnet.exe");

            // Here avesnet starts the program directly, so its parent is avesnet and
            // RequestComesFromAbal is expected to be False.
            string fromAves = Runs.Run(work, aves, avesProgram, "mono", Runs.NewProgram, input);
            // Here sh stands between avesnet and the program, making avesnet its grandparent. The
            // "; true" keeps sh alive as the parent rather than letting it be replaced by mono.
            string fromAbal = Runs.Run(work, aves, avesProgram, "sh", "-c", "mono '" + Runs.NewProgram + "' '" + input + "'; true");

            Assert.Contains("ShowArchive", fromAves);
            Assert.Contains("RequestComesFromAbal=False", fromAves);
            Assert.Contains("ShowArchive", fromAbal);
            Assert.Contains("RequestComesFromAbal=True", fromAbal);
        }

        [Fact]
        public void TestModeListsTheRunningAvesAndUsesTheSelectedOne()
        {
            Process aves = Runs.StartAves(work);
            // Short processes come and go while the list loads: one may end before its name is read
            Process churn = Process.Start("sh", "-c \"while :; do sleep 0.1 & done\"");
            // The pause lets the churn get going before the form fills its list.
            Thread.Sleep(500);
            try
            {
                using (TestForm form = new TestForm())
                {
                    form.Show();
                    // Each control is found as the only one of its type, so an added GroupBox,
                    // ListView or Button would break this lookup.
                    ListView list = form.Controls.OfType<GroupBox>().Single().Controls.OfType<ListView>().Single();
                    Assert.Contains(aves.Id.ToString(), list.Items.Cast<ListViewItem>().Select(item => item.Text));

                    // Exactly one row, the one for the started process, is selected before the
                    // button is clicked.
                    foreach (ListViewItem item in list.Items)
                        item.Selected = item.Text == aves.Id.ToString();
                    form.Controls.OfType<Button>().Single().PerformClick();

                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.Equal(aves.Id, form.SelectedProcess.Id);
                }
            }
            finally
            {
                churn.Kill();
                Runs.StopAves(aves);
            }
        }

        [Fact]
        public void WithoutAvesTheOlderProgramDoesTheJob()
        {
            string archive = Path.Combine(work, "archivio", "2026");
            // Here the archive is real and on disk, because the older program must extract and
            // open it.
            Runs.MakeArchive(archive, "FATT0001.PDF.zip", "FATT0001.PDF", Runs.Password);
            string input = Runs.WriteInput(work, "show.ave", "@PERC=" + work + "/archivio/", "@DATA=2026", "@NOMD=FATT0001.PDF");

            // Started by this test, not by Aves
            Runs.Run(work, "mono", Runs.NewProgram, input);

            Assert.Contains("Esecuzione in modalità compatibile avviata", Runs.ReadLog(Runs.NewProgram));
            Assert.True(Runs.WaitFor(() => File.Exists(Path.Combine(work, "xdg-open.log"))));
            Assert.Contains("Documento FATT0001.PDF", File.ReadAllText(Path.Combine(work, "xdg-open.log")));

            // Without the older program beside it, the failure is reported
            string alone = Path.Combine(work, "alone");
            Directory.CreateDirectory(alone);
            // Only the newer program and its own files are copied, so the older program is absent
            // beside it and the compatible-mode run has to fail.
            foreach (string file in new[] { "Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc.exe", "Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc.exe.config", "Braranex.Aves.RemoteTasks.dll", "Braranex.SDK.dll" })
                File.Copy(Path.Combine(Runs.Bin, file), Path.Combine(alone, file));
            Assert.True(Runs.LogsWhileWaiting(work, Path.Combine(alone, Path.GetFileName(Runs.NewProgram)), input, "System.Exception: Esecuzione dell'operazione in modalità compatibile fallita"));
        }

        [Fact]
        public void AMissingInputFileIsReported()
        {
            // The input path names a file that was never written.
            Assert.True(Runs.LogsWhileWaiting(work, Runs.NewProgram, Path.Combine(work, "manca.ave"), "LegacyToolInputFileNotFoundException"));
        }

        static IRequestDTO ParseInputFile(string path)
        {
            Runs.InitializeLog();
            // The Program type is taken from the assembly that holds TestForm, and ParseInputFile
            // is a private static method, so it is invoked with a null target.
            MethodInfo parse = typeof(TestForm).Assembly.GetType("Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc.Program")
                .GetMethod("ParseInputFile", BindingFlags.NonPublic | BindingFlags.Static);
            return (IRequestDTO)parse.Invoke(null, new object[] { path });
        }

        [Fact]
        public void InputFileRequestIsMailBeforeDeleteBeforeShow()
        {
            // @MAIL outranks @CANC, and @CANC outranks @NOMD, whatever the order of the lines.
            Assert.IsType<SendArchiveViaEmailRequestDTO>(ParseInputFile(Runs.WriteInput(work, "a.ave", "@CANC=X", "@MAIL=a@b.it")));
            Assert.IsType<DeleteArchiveRequestDTO>(ParseInputFile(Runs.WriteInput(work, "b.ave", "@NOMD=X", "@CANC=Y")));
            // Keys are matched without case and the spaces around the value are trimmed, so "@nome
            // = X.PDF " gives "X.PDF". A line without "@" is ignored, and @AVES=localenc also sets
            // the terminal flag.
            ShowArchiveRequestDTO show = (ShowArchiveRequestDTO)ParseInputFile(Runs.WriteInput(work, "c.ave", "@nome = X.PDF ", "riga", "@AVES=localenc", "@PERD=Z"));
            Assert.Equal("X.PDF", show.ArchiveName);
            Assert.True(show.ExecOnTerminalServerClient);
        }

        [Fact]
        public void TheLastAvesLineDecidesTheTerminalClient()
        {
            // The later "@AVES=?" overrides the earlier LOCALE and clears the flag.
            ShowArchiveRequestDTO show = (ShowArchiveRequestDTO)ParseInputFile(Runs.WriteInput(work, "d.ave", "@AVES=LOCALE", "@AVES=?"));
            Assert.False(show.ExecOnTerminalServerClient);
        }

        [Fact]
        public void OnlyExistingAveTxtTmpFilesAreInputFiles()
        {
            string input = Runs.WriteInput(work, "e.TMP", "@NOMD=X");
            // The extension is matched without case, so .TMP counts like .tmp.
            Assert.True(Utils.IsValidInputFilePath(input));
            // The same file under MONO_IOMAP=all, but the path begins with a backslash
            Assert.False(Utils.IsValidInputFilePath(input.Replace('/', '\\')));
            // A .doc file is refused even though it exists.
            Assert.False(Utils.IsValidInputFilePath(Runs.WriteInput(work, "e.doc", "@NOMD=X")));
            // A path with the right extension is refused when the file is missing.
            Assert.False(Utils.IsValidInputFilePath(Path.Combine(work, "f.ave")));
        }
    }
}
