/*
 * Request contract asking for PathToNavigate to be opened, with the same origin and terminal
 * server flags as the other IRequestDTO types.
 */
using System.Runtime.Serialization;

namespace Braranex.Aves.RemoteTasks.LegacyTools.DTOs.Requests
{
    [DataContract]
    public class NavigateToRequestDTO : IRequestDTO
    {
        [DataMember]
        public bool RequestComesFromAbal { get; set; }

        [DataMember]
        public bool ExecOnTerminalServerClient { get; set; }

        [DataMember]
        public string PathToNavigate { get; set; }
    }
}
