/*
 * Append-only text log shared by several instances of the program. Every level method goes through
 * Append, which formats the message and writes one timestamped line under a lock. AutoFlush puts
 * each line in the file at once. The file stays open until Dispose closes the writer and the
 * stream under it.
 */
using System;
using System.IO;

namespace Braranex.SDK
{
    /// <summary>
    /// File di log del programma: una riga per voce, con ora e livello
    /// </summary>
    public class Log : IDisposable
    {
        private readonly StreamWriter writer;

        public Log(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            // Altre istanze del programma possono scrivere nello stesso log
            writer = new StreamWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
        }

        private void Append(string level, string format, object[] args)
        {
            // string.Format runs only when there are arguments. A message given alone, such as
            // exception text with braces, is written exactly as it is.
            string message = (args == null || args.Length == 0) ? format : string.Format(format, args);
            lock (writer)
            {
                // Another process may have appended since this writer last wrote. Moving to the
                // current end keeps this line from overwriting theirs.
                writer.BaseStream.Seek(0, SeekOrigin.End);
                writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}", DateTime.Now, level, message);
            }
        }

        public void AppendDebug(string format, params object[] args) { Append("DEBUG", format, args); }
        public void AppendInfo(string format, params object[] args) { Append("INFO", format, args); }
        public void AppendAlert(string format, params object[] args) { Append("ALERT", format, args); }
        public void AppendError(string format, params object[] args) { Append("ERROR", format, args); }

        /// <summary>
        /// These are the same as the methods above and are kept as alternative names.
        /// </summary>
        public void AppendFormatDebug(string format, params object[] args) { AppendDebug(format, args); }
        public void AppendFormatInfo(string format, params object[] args) { AppendInfo(format, args); }
        public void AppendFormatAlert(string format, params object[] args) { AppendAlert(format, args); }
        public void AppendFormatError(string format, params object[] args) { AppendError(format, args); }

        /// <summary>
        /// The exception text is passed with null args, so braces in it are never read as format
        /// items.
        /// </summary>
        public void AppendError(Exception ex) { Append("ERROR", ex.ToString(), null); }
        /// <summary>
        /// A message followed by an exception binds here rather than to the params overload, so the
        /// exception text goes on the next line.
        /// </summary>
        public void AppendError(string message, Exception ex) { Append("ERROR", message + Environment.NewLine + ex, null); }

        public void Dispose()
        {
            writer.Dispose();
        }
    }
}
