using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.VisualBasic;
using Aves.Net.Tools.SDK.Core;

namespace Braranex.VisualizzaDoc.WinApp
{
    public static class Utils
    {
        public class ExecuteShellCommandResultInfo
        {
            public enum ShellErrors
            {
                NoError,
                /// <summary>Nessun programma per aprire il file</summary>
                ApplicationNotFound,
                Failed
            }

            public ShellErrors ShellError { get; set; }

            public Process Process { get; set; }
        }

        /// <summary>
        /// Avvia il programma indicato oppure apre il documento con il programma associato
        /// <para />Sotto Mono i percorsi vanno passati con "/" e la shell non apre i documenti:
        /// il documento viene passato a xdg-open
        /// </summary>
        public static ExecuteShellCommandResultInfo ExecuteShellCommand(string filePath, string arguments, bool waitForExit)
        {
            ExecuteShellCommandResultInfo result = new ExecuteShellCommandResultInfo();
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(filePath, arguments);
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    startInfo.FileName = filePath.Replace('\\', '/');
                    startInfo.Arguments = arguments.Replace('\\', '/');
                    if (!filePath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    {
                        startInfo.Arguments = "\"" + startInfo.FileName + "\"";
                        startInfo.FileName = "xdg-open";
                    }
                    startInfo.UseShellExecute = false;
                }

                result.Process = Process.Start(startInfo);
                if (waitForExit)
                    result.Process.WaitForExit();
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == 2 || ex.NativeErrorCode == 1155)
            {
                // 2: programma inesistente; 1155: nessun programma associato al tipo di file
                MyApp.Logs.AppendError(ex);
                result.ShellError = ExecuteShellCommandResultInfo.ShellErrors.ApplicationNotFound;
            }
            catch (Exception ex)
            {
                MyApp.Logs.AppendError(ex);
                result.ShellError = ExecuteShellCommandResultInfo.ShellErrors.Failed;
            }
            return result;
        }

        /// <summary>
        /// Porta in primo piano la finestra del documento aperto: quella del processo, se è
        /// ancora in esecuzione, altrimenti quella con il nome del file nel titolo
        /// </summary>
        public static void ActivateOpenedFileForm(Process process, string fileName)
        {
            try
            {
                if (process != null && !process.HasExited)
                    Interaction.AppActivate(process.Id);
                else
                    Interaction.AppActivate(fileName);
            }
            catch (Exception ex)
            {
                MyApp.Logs.AppendDebug("Impossibile attivare la finestra del documento '{0}': {1}", fileName, ex.Message);
            }
        }

        /// <summary>
        /// Legge il valore di una chiave di una sezione di un file ini; restituisce la lunghezza
        /// del valore copiato in returnedString (al massimo size - 1 caratteri)
        /// </summary>
        public static int GetPrivateProfileString(string section, string key, string defaultValue,
            StringBuilder returnedString, int size, string filePath)
        {
            string value = defaultValue;
            if (File.Exists(filePath))
            {
                string currentSection = null;
                foreach (string fileLine in File.ReadAllLines(filePath, Encoding.GetEncoding(1252)))
                {
                    string line = fileLine.Trim();
                    int eqPos = line.IndexOf('=');
                    if (line.StartsWith("[") && line.EndsWith("]"))
                        currentSection = line.Substring(1, line.Length - 2).Trim();
                    else if (eqPos > 0 && section.IsEqual(currentSection, true) && key.IsEqual(line.Substring(0, eqPos).Trim(), true))
                    {
                        value = line.Substring(eqPos + 1).Trim();
                        break;
                    }
                }
            }

            if (value.Length > size - 1)
                value = value.Substring(0, size - 1);
            returnedString.Clear().Append(value);
            return value.Length;
        }
    }
}
