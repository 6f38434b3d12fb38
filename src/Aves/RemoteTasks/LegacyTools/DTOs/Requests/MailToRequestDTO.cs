/*
 * Request contract for an email: to, CC and BCC address lists, subject, body and a flag saying
 * whether the body is HTML, plus the usual origin and terminal server flags. Nothing in the class
 * creates the lists, so they stay null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Braranex.Aves.RemoteTasks.LegacyTools.DTOs.Requests
{
    [DataContract]
    public class MailToRequestDTO : IRequestDTO
    {
        [DataMember]
        public bool ExecOnTerminalServerClient { get; set; }

        [DataMember]
        public bool RequestComesFromAbal { get; set; }

        [DataMember]
        public List<string> RecipientsAddresses { get; set; }

        [DataMember]
        public List<string> CCRecipientsAddresses { get; set; }

        [DataMember]
        public List<string> BCCRecipientsAddresses { get; set; }
        
        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Body { get; set; }

        [DataMember]
        public bool BodyIsHtml { get; set; }
    }
}
