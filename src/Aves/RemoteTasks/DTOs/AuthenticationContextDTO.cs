/*
 * Data contract describing where a call comes from: user, machine, calling application and its
 * version, and two customer identifiers. All six properties are [DataMember] strings, so all of
 * them are serialized.
 */
using System.Runtime.Serialization;

namespace Braranex.Aves.RemoteTasks.DTOs
{
    [DataContract]
    public class AuthenticationContextDTO
    {
        [DataMember]
        public string FullUserName { get; set; }

        [DataMember]
        public string FullMachineName { get; set; }

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string ApplicationVersion { get; set; }

        [DataMember]
        public string PrimaryCustomerIdentifier { get; set; }

        [DataMember]
        public string SecondaryCustomerIdentifier { get; set; }

        public AuthenticationContextDTO() { }

        /// <summary>
        /// Parameters map to properties by position, not by name: sourceApplication fills
        /// ApplicationName, and customerMainIdentifier fills PrimaryCustomerIdentifier.
        /// </summary>
        public AuthenticationContextDTO(string fullUserName, string fullMachineName,
            string sourceApplication, string sourceApplicationVersion,
            string customerMainIdentifier, string customerSecondaryIdentifier)
        {
            this.FullUserName = fullUserName;
            this.FullMachineName = fullMachineName;
            this.ApplicationName = sourceApplication;
            this.ApplicationVersion = sourceApplicationVersion;
            this.PrimaryCustomerIdentifier = customerMainIdentifier;
            this.SecondaryCustomerIdentifier = customerSecondaryIdentifier;
        }
    }
}
