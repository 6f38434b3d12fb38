/*
 * Data contract holding the EncryptedUsername and EncryptedPassword strings. The constructor only
 * assigns them, so no encryption or decryption happens in this class.
 */
using System.Runtime.Serialization;

namespace Braranex.Aves.RemoteTasks.DTOs
{
    [DataContract]
    public class AuthenticationDataDTO
    {
        [DataMember]
        public string EncryptedUsername { get; set; }

        [DataMember]
        public string EncryptedPassword { get; set; }

        public AuthenticationDataDTO() { }
        public AuthenticationDataDTO(string encryptedUsername, string encryptedPassword)
        {
            this.EncryptedUsername = encryptedUsername;
            this.EncryptedPassword = encryptedPassword;
        }
    }
}
