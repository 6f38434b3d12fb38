using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aves.Net.Tools.SDK.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Braranex.VisualizzaDoc.WinApp
{
    /// <summary>
    /// Estrae i file di un archivio zip protetto da password
    /// </summary>
    public class Unzipper : IDisposable
    {
        /// <summary>
        /// Caratteri non validi nel nome di un file estratto
        /// </summary>
        private const string InvalidFileNameChars = "\\/:*?\"<>|";

        private ZipFile zipFile;
        private readonly List<ZipEntry> entries = new List<ZipEntry>();
        private readonly List<string> fileNames = new List<string>();

        public string ZipFileName { get; private set; }

        public int FileCount
        {
            get { return fileNames.Count; }
        }

        /// <summary>
        /// Nome del file estratto dall'elemento indicato
        /// </summary>
        public string this[int index]
        {
            get { return fileNames[index]; }
        }

        /// <summary>
        /// I nomi dei file contenuti nell'archivio (non serve la password)
        /// </summary>
        public static string[] GetContainedFiles(string zipFilePath)
        {
            using (ZipFile zip = new ZipFile(zipFilePath))
                return zip.Cast<ZipEntry>().Where(entry => entry.IsFile).Select(entry => entry.Name).ToArray();
        }

        /// <summary>
        /// Apre l'archivio e verifica la password leggendo il primo file: fallisce se è errata
        /// </summary>
        public void Load(string zipFilePath, string password)
        {
            ZipFileName = zipFilePath;
            zipFile = new ZipFile(zipFilePath);
            zipFile.Password = password;
            foreach (ZipEntry entry in zipFile)
            {
                if (entry.IsFile)
                {
                    entries.Add(entry);
                    fileNames.Add(entry.Name);
                }
            }

            if (entries.Count > 0)
                using (Stream stream = zipFile.GetInputStream(entries[0]))
                    stream.CopyTo(Stream.Null);
        }

        /// <summary>
        /// Sostituisce con "_" i caratteri non validi nei nomi dei file da estrarre
        /// </summary>
        /// <returns>I nomi cambiati, con il relativo nuovo nome</returns>
        public Dictionary<string, string> GetsAndRenameInvalidZipEntries()
        {
            Dictionary<string, string> renamed = new Dictionary<string, string>();
            for (int i = 0; i < fileNames.Count; i++)
            {
                string validName = new string(fileNames[i].Select(c => InvalidFileNameChars.IndexOf(c) >= 0 || char.IsControl(c) ? '_' : c).ToArray());
                if (validName != fileNames[i])
                {
                    renamed[fileNames[i]] = validName;
                    fileNames[i] = validName;
                }
            }
            return renamed;
        }

        /// <summary>
        /// Estrae tutti i file nella cartella indicata, creandola se non esiste
        /// </summary>
        public bool Unzip(string directoryPath, string password, ref Exception exception)
        {
            try
            {
                Directory.CreateDirectory(directoryPath);
                zipFile.Password = password;
                for (int i = 0; i < entries.Count; i++)
                {
                    using (Stream input = zipFile.GetInputStream(entries[i]))
                    using (FileStream output = File.Create(PathsUtils.CombineWinPath(directoryPath, fileNames[i])))
                        input.CopyTo(output);
                }
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public void Dispose()
        {
            if (zipFile != null)
                zipFile.Close();
        }
    }
}
