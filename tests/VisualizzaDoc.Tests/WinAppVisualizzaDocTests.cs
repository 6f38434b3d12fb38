/*
 * Tests the older VisualizzaDoc program, which handles the input file itself, run as a mono
 * process. Each test builds a password-protected archive of FATT0001.PDF in its own work folder,
 * writes an input file and judges the outcome from what is left behind: the xdg-open log, the
 * output the run returns, or the files in the archive and output folders. Other tests reach
 * private members of MainHiddenForm through reflection to check password derivation, extraction
 * and the clipboard exchange with a terminal client.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Aves.Net.Tools.SDK.Core;
using Braranex.VisualizzaDoc.WinApp;
using Xunit;

namespace VisualizzaDoc.Tests
{
    /// <summary>
    /// The older VisualizzaDoc, which serves the input file itself
    /// </summary>
    public class WinAppVisualizzaDocTests
    {
        readonly string work = Runs.NewWorkDir();
        readonly string archive;

        /// <summary>
        /// Runs before every test, so each test starts from a single archive named
        /// FATT0001.PDF.zip.
        /// </summary>
        public WinAppVisualizzaDocTests()
        {
            archive = Path.Combine(work, "archivio", "2026");
            Runs.MakeArchive(archive, "FATT0001.PDF.zip", "FATT0001.PDF", Runs.Password);
        }

        string Input(params string[] lines)
        {
            string[] all = new string[lines.Length + 2];
            // The base path ends with "/", and the @DATA value names the subfolder beneath it,
            // which is where the constructor put the archive.
            all[0] = "@PERC=" + work + "/archivio/";
            all[1] = "@DATA=2026";
            lines.CopyTo(all, 2);
            return Runs.WriteInput(work, "input.ave", all);
        }

        string Opened()
        {
            string log = Path.Combine(work, "xdg-open.log");
            // Returns "" when the log never appears, so the Contains checks fail with a readable
            // message instead of an IO error.
            return Runs.WaitFor(() => File.Exists(log)) ? File.ReadAllText(log) : string.Empty;
        }

        [Fact]
        public void ShowOpensTheDocumentAndRemovesOldTempFolders()
        {
            // A folder named in the same yyyyMMddHHmm-counter form, dated three hours back, is
            // expected to be removed by the run.
            string oldTempDir = Path.Combine(MyAppTempDirPath, DateTime.Now.AddHours(-3).ToString("yyyyMMddHHmm") + "-0000001");
            Directory.CreateDirectory(oldTempDir);

            Runs.Run(work, "mono", Runs.OldProgram, Input("@NOMD=FATT0001.PDF"));

            // The document is opened from a folder inside the program's temp folder, not from the
            // archive.
            Assert.Contains("xdg-open: " + MyAppTempDirPath + "/", Opened());
            Assert.Contains("Documento FATT0001.PDF", Opened());
            Assert.False(Directory.Exists(oldTempDir));
        }

        static string MyAppTempDirPath
        {
            get { return Path.Combine(Path.GetTempPath(), "VisualizzaDoc"); }
        }

        [Fact]
        public void AnArchiveUnderItsOldNameIsRenamedAndShown()
        {
            // The archive is given the bare document name, without ".zip".
            File.Move(Path.Combine(archive, "FATT0001.PDF.zip"), Path.Combine(archive, "FATT0001.PDF"));

            Runs.Run(work, "mono", Runs.OldProgram, Input("@NOME=FATT0001.PDF"));

            // The run is expected to give the archive back its ".zip" name before showing it.
            Assert.True(File.Exists(Path.Combine(archive, "FATT0001.PDF.zip")));
            Assert.Contains("Documento FATT0001.PDF", Opened());
        }

        [Fact]
        public void DeleteRemovesTheFilesThatStartWithThePrefix()
        {
            // Two more files share the prefix FATT0002, and one is not an archive.
            File.WriteAllText(Path.Combine(archive, "FATT0002.PDF.zip"), "");
            File.WriteAllText(Path.Combine(archive, "FATT0002.txt"), "");

            Runs.Run(work, "mono", Runs.OldProgram, Input("@CANC=FATT0002"));

            // Every file starting with the prefix goes, whatever its extension, and the FATT0001
            // archive is the only file left.
            Assert.Equal(new[] { Path.Combine(archive, "FATT0001.PDF.zip") }, Directory.GetFiles(archive));
        }

        [Fact]
        public void MailGoesToSendmailWithTheDocumentAttached()
        {
            string emailIni = Path.Combine(Runs.Bin, "email.ini");
            // The [Email] entry maps one mail domain to another, and the recipient's domain is
            // expected to be rewritten from the left value to the right one.
            File.WriteAllText(emailIni, "[Email]\r\nvecchio.it=nuovo.it\r\n");
            string mail;
            try
            {
                mail = Runs.Run(work, "mono", Runs.OldProgram, Input("@NOMD=FATT0001.PDF", "@MAIL=mario.rossi@vecchio.it", "@OGGE=Fattura 1"));
            }
            finally
            {
                // The ini file is removed even when the run fails, so it cannot change other
                // tests.
                File.Delete(emailIni);
            }

            Assert.Contains("sendmail: A: mario.rossi@nuovo.it", mail);
            Assert.Contains("sendmail: Oggetto: Fattura 1", mail);
            Assert.Matches(@"sendmail: Allegato: .*FATT0001\.PDF \(\d+ byte\)", mail);
        }

        [Fact]
        public void ExportCopiesTheDocumentAndWritesTheAnswer()
        {
            string output = Path.Combine(work, "web");
            Directory.CreateDirectory(output);

            // @EXPO together with @PERD and @NQRY=42 asks for the document in the output folder
            // and an answer file named after the number.
            Runs.Run(work, "mono", Runs.OldProgram, Input("@NOMD=FATT0001.PDF", "@EXPO=", "@PERD=" + output, "@NQRY=42"));

            Assert.True(File.Exists(Path.Combine(output, "FATT0001.PDF")));
            // Success gives V42.QRY holding "@OK" and the name of the copied file, with CRLF
            // between them.
            Assert.Equal("@OK\r\nNOMFIL=FATT0001.PDF", File.ReadAllText(Path.Combine(output, "V42.QRY")));
        }

        [Fact]
        public void AFailedExportWritesTheError()
        {
            string output = Path.Combine(work, "web") + "/";
            Directory.CreateDirectory(output);

            // FATT0009.PDF has no archive, so the error answer R43.ERR is expected instead.
            Runs.Run(work, "mono", Runs.OldProgram, Input("@NOMD=FATT0009.PDF", "@EXPO=", "@PERD=" + output, "@NQRY=43"));

            Assert.Contains("non più esistente", File.ReadAllText(Path.Combine(output, "R43.ERR"), System.Text.Encoding.GetEncoding(1252)));
        }

        [Fact]
        public void ExtractOnlyCopiesTheFilesWithoutOpeningThem()
        {
            string output = Path.Combine(work, "estratti");

            // @SHOW=no with @PERD extracts the document into the output folder only.
            Runs.Run(work, "mono", Runs.OldProgram, Input("@NOMD=FATT0001.PDF", "@SHOW=no", "@PERD=" + output));

            Assert.Equal("Documento FATT0001.PDF", File.ReadAllText(Path.Combine(output, "FATT0001.PDF")));
            // No viewer may be started.
            Assert.False(File.Exists(Path.Combine(work, "xdg-open.log")));
        }

        [Fact]
        public void TerminalServerHandsTheLinesToTheClientAndEndsOnItsAnswer()
        {
            // The file starts and ends with @AVES lines, and the final "@AVES=?" hands the job to
            // a terminal client through the clipboard.
            string input = Runs.WriteInput(work, "term.ave", "@AVES=LOCALE", "@PERC=C:\\Archivio\\", "@NOME=FATT0001.PDF", "@AVES=?");
            using (Process program = Runs.Start(work, "mono", Runs.OldProgram, input))
            {
                try
                {
                    // The program is polled until it has placed its lines on the clipboard.
                    Assert.True(Runs.WaitFor(() => Runs.Clipboard().StartsWith("@AVES=LOCALE")));
                    // Expected handoff: @AVES=VISUAL and @VERSIONE are added, @NOME becomes @NOMD
                    // and the final @AVES becomes LOCALENC. Either line ending is accepted.
                    Assert.Matches(@"^@AVES=LOCALE\r?\n@AVES=VISUAL\r?\n@VERSIONE=[\d.]+\r?\n@PERC=C:\\Archivio\\\r?\n@NOMD=FATT0001.PDF\r?\n@AVES=LOCALENC$", Runs.Clipboard());

                    // The client's answer that ends the exchange.
                    Runs.AnswerOnClipboard("@AVES=VISUALIZ");

                    // The program must exit within 30 seconds and delete the input file.
                    Assert.True(program.WaitForExit(30000));
                    Assert.False(File.Exists(input));
                }
                finally
                {
                    if (!program.HasExited)
                        program.Kill();
                }
            }
        }

        [Fact]
        public void AFileThatIsNotAnInputFileIsOpened()
        {
            string document = Path.Combine(work, "lettera.odt");
            File.WriteAllText(document, "Lettera");

            // The path of a non-input file is passed in place of an input file.
            Runs.Run(work, "mono", Runs.OldProgram, document);

            Assert.Contains("xdg-open: " + document, Opened());
        }

        [Fact]
        public void AMissingInputFileIsNotValid()
        {
            // The path names an .ave file that does not exist.
            Assert.True(Runs.LogsWhileWaiting(work, Runs.OldProgram, Path.Combine(work, "manca.ave"), "Il file specificato non è valido. Operazione annullata."));
        }

        static object Call(MainHiddenForm form, string method, params object[] args)
        {
            Runs.InitializeLog();
            // Looks up a private instance method by name and invokes it on the given form.
            // Exceptions reach the caller wrapped in TargetInvocationException.
            return typeof(MainHiddenForm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        [Fact]
        public void ThePasswordComesFromTheDocumentName()
        {
            // The password is derived from the document name alone.
            using (MainHiddenForm form = new MainHiddenForm())
                Assert.Equal(Runs.Password, Call(form, "encryptValue", "FATT0001.PDF"));
        }

        /// <summary>Extracts the archive of the document as the program does, into work/estratti</summary>
        FileInfo Extract(string archiveName, string documentName)
        {
            using (MainHiddenForm form = new MainHiddenForm())
            {
                // ExtractFileFromArchive reads the document name from the private NOMEFILE field,
                // so the field is set first.
                typeof(MainHiddenForm).GetField("NOMEFILE", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, documentName);
                return (FileInfo)Call(form, "ExtractFileFromArchive", Path.Combine(archive, archiveName), Path.Combine(work, "estratti"));
            }
        }

        [Fact]
        public void AnArchiveWithATruncatedNameOpensWithThePasswordOfItsFile()
        {
            // The archive name lacks the extension, and its password is the upper-case form of the
            // expected one.
            Runs.MakeArchive(archive, "FATT0001.zip", "FATT0001.PDF", Runs.Password.ToUpper());

            FileInfo file = Extract("FATT0001.zip", "FATT0001");

            // Given only "FATT0001", the extracted file keeps the full name stored in the archive.
            Assert.Equal("FATT0001.PDF", file.Name);
            Assert.True(File.Exists(Path.Combine(work, "estratti", "FATT0001.PDF")));
            // The archive opened with the first, wrong password is closed too
            Assert.DoesNotContain(Path.Combine(archive, "FATT0001.zip"), Runs.Run(work, "ls", "-l", "/proc/" + Process.GetCurrentProcess().Id + "/fd"));
        }

        [Fact]
        public void AnArchiveWithAnUnknownPasswordIsNotExtracted()
        {
            Runs.MakeArchive(archive, "ALTRO.PDF.zip", "ALTRO.PDF", "sconosciuta");

            // The reflection call wraps the program's exception, so the real one is
            // InnerException.
            var ex = Assert.Throws<TargetInvocationException>(() => Extract("ALTRO.PDF.zip", "ALTRO.PDF"));

            Assert.Contains("Impossibile individuare una password", ((AppManagedException)ex.InnerException).InternalErrorMessage);
        }

        [Fact]
        public void TheClientAnswersEndTheTransfer()
        {
            string input = Runs.WriteInput(work, "term.ave", "@AVES=LOCALE");
            using (MainHiddenForm form = new MainHiddenForm())
            {
                // The clipboard still holds the program's own lines, so there is no answer yet and
                // -1 is expected.
                Runs.AnswerOnClipboard("@AVES=LOCALE\r\n@AVES=VISUAL");
                Assert.Equal(-1, Call(form, "TerminalWorker_CheckDataGrabbing", input));
                // ANNULLAT gives 0 and leaves the input file in place. It must come before
                // ELIMINAT, which deletes the file.
                Runs.AnswerOnClipboard("@AVES=ANNULLAT");
                Assert.Equal(0, Call(form, "TerminalWorker_CheckDataGrabbing", input));
                Assert.True(File.Exists(input));
                // ELIMINAT gives 1 and deletes the input file.
                Runs.AnswerOnClipboard("@AVES=ELIMINAT");
                Assert.Equal(1, Call(form, "TerminalWorker_CheckDataGrabbing", input));
                Assert.False(File.Exists(input));
            }
        }
    }
}
