/*
 * Finds the avesnet process behind a process ID, looking at most one level above the ID it starts
 * from. GetProcessInfo reports the ID itself when its process is named avesnet. When only its
 * parent is, it reports the parent and marks the request as Abal.
 * GetParentProcessInfoFromParentProcess runs the same check starting from the parent, so it
 * reaches the parent and the grandparent. Parent IDs come from /proc on Unix and from WMI
 * elsewhere, and any failure there counts as having no parent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace Braranex.Aves.RemoteTasks.LegacyTools.Utils
{
    public static class ProcessUtils
    {
        /// <summary>
        /// Informazioni sul processo indicato: disponibile se è Aves oppure un programma Abal
        /// eseguito da Aves
        /// </summary>
        public static LegacyToolParentProcessInfo GetProcessInfo(this int processID)
        {
            // First case: the process is avesnet itself, and ProcessType keeps its default.
            if (IsAves(processID))
                return new LegacyToolParentProcessInfo { ProcessIsAvailable = true, AvesProcessID = processID };

            // For example, avesnet 100 starts program 200: GetProcessInfo(200) finds parent 100
            // and returns Abal with AvesProcessID 100. Higher ancestors are never checked, and the
            // result is an empty info.
            int? parentID = GetParentProcessID(processID);
            if (parentID != null && IsAves(parentID.Value))
                return new LegacyToolParentProcessInfo
                {
                    ProcessIsAvailable = true,
                    ProcessType = LegacyToolParentProcessInfo.ProcessTypes.Abal,
                    AvesProcessID = parentID.Value
                };

            return new LegacyToolParentProcessInfo();
        }

        /// <summary>
        /// Informazioni sul processo genitore di quello indicato
        /// </summary>
        public static LegacyToolParentProcessInfo GetParentProcessInfoFromParentProcess(this int processID)
        {
            int? parentID = GetParentProcessID(processID);
            // With no parent ID, the result is an empty info, the same as when no avesnet is
            // found.
            return parentID == null ? new LegacyToolParentProcessInfo() : parentID.Value.GetProcessInfo();
        }

        private static bool IsAves(int processID)
        {
            try
            {
                // Only ArgumentException, thrown for an ID with no running process, is caught. Any
                // other exception from reading the name reaches the caller.
                string name = Process.GetProcessById(processID).ProcessName.ToLower();
                return name == "avesnet" || name == "avesnet.vshost";
            }
            catch (ArgumentException)
            {
                // Processo non in esecuzione
                return false;
            }
        }

        private static int? GetParentProcessID(int processID)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    // /proc/<pid>/stat: "pid (nome) stato ppid ..."; il nome può contenere spazi
                    string stat = File.ReadAllText("/proc/" + processID + "/stat");
                    // Scanning from the last ')' skips a name that contains spaces or parentheses.
                    // For "123 (a b) S 45 …" the text after ") " is "S 45 …", and field 1 of the
                    // split is 45.
                    return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
                }

                // WMI path of the Win32_Process whose Handle is the ID. Disposing the object
                // releases the WMI handle.
                using (ManagementObject process = new ManagementObject("win32_process.handle='" + processID + "'"))
                    return Convert.ToInt32(process["ParentProcessId"]);
            }
            catch (Exception)
            {
                // A missing process, an unreadable stat file, a parse failure or a WMI error all
                // end here as null.
                return null;
            }
        }
    }
}
