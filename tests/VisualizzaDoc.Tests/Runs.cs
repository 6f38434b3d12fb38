using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Braranex.SDK;
using Xunit;

// The Aves stand-in listens on one port, and the clipboard is one: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VisualizzaDoc.Tests
{
    /// <summary>
    /// Runs the built programs (bin/ at the root of the repository) as a user would, under Mono
    /// with MONO_IOMAP=all and the stand-ins of stubs/ first on the PATH
    /// </summary>
    static class Runs
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string Bin = Path.Combine(Root, "bin");
        public static readonly string NewProgram = Path.Combine(Bin, "Braranex.Aves.RemoteTasks.LegacyTools.VisualizzaDoc.exe");
        public static readonly string OldProgram = Path.Combine(Bin, "VisualizzaDoc.exe");

        /// <summary>Password of the archives of the document FATT0001.PDF</summary>
        public const string Password = "hPPP?RR-P_@U";

        static string FindRoot(string dir)
        {
            return File.Exists(Path.Combine(dir, "Directory.Build.props")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
        }

        /// <summary>For the code run in this process</summary>
        public static void InitializeLog()
        {
            if (BasicMyApp.Logs == null)
                BasicMyApp.Initialize("test");
        }

        public static string NewWorkDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vdtests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static Process Start(string workDir, string fileName, params string[] args)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = workDir
            };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            startInfo.EnvironmentVariables["PATH"] = Path.Combine(Root, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
            startInfo.EnvironmentVariables["XDG_OPEN_LOG"] = Path.Combine(workDir, "xdg-open.log");
            return Process.Start(startInfo);
        }

        /// <summary>Runs the program to its end and returns what it and its children wrote</summary>
        public static string Run(string workDir, string fileName, params string[] args)
        {
            string output = Output(Start(workDir, fileName, args), 60000);
            Assert.True(output != null, fileName + " " + string.Join(" ", args) + " did not end");
            return output;
        }

        /// <summary>What the process wrote, or null when it did not end in time (it is then killed)</summary>
        static string Output(Process process, int milliseconds)
        {
            using (process)
            {
                var output = process.StandardOutput.ReadToEndAsync();
                if (process.WaitForExit(milliseconds))
                    return output.Result;
                process.Kill();
                return null;
            }
        }

        /// <summary>Starts the Aves stand-in and waits until it listens</summary>
        public static Process StartAves(string workDir)
        {
            Process aves = Start(workDir, Path.Combine(Bin, "avesnet"), Path.Combine(Bin, "avesnet.exe"));
            Assert.Contains("in ascolto", aves.StandardOutput.ReadLine());
            return aves;
        }

        /// <summary>Ends the Aves stand-in and returns the requests it printed</summary>
        public static string StopAves(Process aves)
        {
            aves.Kill();
            return aves.StandardOutput.ReadToEnd();
        }

        /// <summary>Waits until the condition is true, for at most 30 seconds</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        public static string ReadLog(string programPath)
        {
            string log = Path.Combine(Path.GetDirectoryName(programPath), "Logs", Path.GetFileNameWithoutExtension(programPath) + ".log");
            if (!File.Exists(log))
                return string.Empty;
            using (var stream = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(stream).ReadToEnd();
        }

        /// <summary>
        /// Starts the program on the input and tells whether it logs the text while it waits on
        /// its message box; then ends it
        /// </summary>
        public static bool LogsWhileWaiting(string workDir, string program, string input, string text)
        {
            int logLength = ReadLog(program).Length;
            using (Process process = Start(workDir, "mono", program, input))
            {
                try
                {
                    return WaitFor(() => ReadLog(program).Substring(logLength).Contains(text));
                }
                finally
                {
                    process.Kill();
                }
            }
        }

        /// <summary>Writes an input file of @ lines</summary>
        public static string WriteInput(string workDir, string name, params string[] lines)
        {
            string path = Path.Combine(workDir, name);
            File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n");
            return path;
        }

        /// <summary>Makes with zip -P the archive folder/archiveName holding the document</summary>
        public static void MakeArchive(string folder, string archiveName, string documentName, string password)
        {
            Directory.CreateDirectory(folder);
            string document = Path.Combine(Path.GetTempPath(), "vdtests", documentName);
            File.WriteAllText(document, "Documento " + documentName);
            using (Process zip = Process.Start(new ProcessStartInfo("zip", string.Format("-q -j -P \"{0}\" \"{1}\" \"{2}\"",
                password, Path.Combine(folder, archiveName), document)) { UseShellExecute = false }))
                zip.WaitForExit();
        }

        public static string Clipboard()
        {
            // xsel now and then hangs on a clipboard that changes owner: such a read counts as empty
            return Output(Start(Root, "xsel", "-o", "-b"), 5000) ?? "";
        }

        public static void AnswerOnClipboard(string text)
        {
            using (Process xsel = Process.Start(new ProcessStartInfo("xsel", "-i -b") { UseShellExecute = false, RedirectStandardInput = true }))
            {
                xsel.StandardInput.Write(text);
                xsel.StandardInput.Close();
                xsel.WaitForExit();
            }
            // xsel forks the process that takes the clipboard, and it may not hold it yet
            Assert.True(WaitFor(() => Clipboard() == text));
        }
    }
}
