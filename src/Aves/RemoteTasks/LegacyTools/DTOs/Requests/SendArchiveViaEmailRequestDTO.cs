/*
 * A request to mail an archived document. It carries where the archive lies (base path, subfolder,
 * archive name), the Recipients list and the Subject, plus the version, origin and terminal flags
 * shared with the other requests. Every property is a DataMember, so all of them travel when the
 * request is serialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Braranex.Aves.RemoteTasks.LegacyTools.DTOs.Requests
{
    [DataContract]
    public class SendArchiveViaEmailRequestDTO : IRequestDTO
    {
        [DataMember]
        public string AvesVersion { get; set; }

        [DataMember]
        public bool RequestComesFromAbal { get; set; }

        [DataMember]
        public bool ExecOnTerminalServerClient { get; set; }

        [DataMember]
        public string BaseArchiviationPath { get; set; }

        [DataMember]
        public string SubFolderName { get; set; }

        [DataMember]
        public string ArchiveName { get; set; }

        /// <summary>
        /// A list, so one request can name several recipients; it stays null unless it is set.
        /// </summary>
        [DataMember]
        public List<string> Recipients { get; set; }

        [DataMember]
        public string Subject { get; set; }
    }
}
