// Stand-in for sendmail.exe, the Aves mail sender that VisualizzaDoc starts with its mail.txt.
// It reads that file and writes the mail it would send (recipient, subject, body,
// attachment) to its output instead of sending it.
using System;
using System.IO;
using System.Linq;
using Aves.Net.Tools.SDK.Core;

namespace SendMailStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            string[] lines;
            using (StreamReader reader = AvesUtils.File.OpenTerminalFile(args[0]))
                lines = reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

            Func<string, string> field = key => lines.Where(line => line.StartsWith(key)).Select(line => line.Substring(key.Length)).FirstOrDefault();

            string attachment = field("@FILE=");
            Console.WriteLine("sendmail: A: {0}", field("@A___="));
            Console.WriteLine("sendmail: Oggetto: {0}", field("@OGGE="));
            Console.WriteLine("sendmail: Testo: {0}", field("@CORP="));
            Console.WriteLine("sendmail: Allegato: {0} ({1})", attachment,
                File.Exists(attachment) ? new FileInfo(attachment).Length + " byte" : "inesistente");
        }
    }
}
