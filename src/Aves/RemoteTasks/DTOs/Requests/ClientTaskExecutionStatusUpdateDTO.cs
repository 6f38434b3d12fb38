/*
 * Request contract reporting a task's execution status. It carries an authorization token, the
 * task id, a TaskExecutionStatus value and a free-text service message, all serialized as data
 * members.
 */
using System.Runtime.Serialization;

namespace Braranex.Aves.RemoteTasks.DTOs.Requests
{
    [DataContract]
    public class ClientTaskExecutionStatusUpdateDTO
    {
        [DataMember]
        public string AuthorizationToken { get; set; }

        [DataMember]
        public string TaskID { get; set; }

        [DataMember]
        public TaskExecutionStatus Status { get; set; }

        [DataMember]
        public string ServiceMessage { get; set; }

        public ClientTaskExecutionStatusUpdateDTO() { }
        /// <summary>
        /// Assigns the four values as given without checks, so null strings stay null.
        /// </summary>
        public ClientTaskExecutionStatusUpdateDTO(string authorizationToken, string taskID,
            TaskExecutionStatus status, string serviceMessage)
        {
            this.AuthorizationToken = authorizationToken;
            this.TaskID = taskID;
            this.Status = status;
            this.ServiceMessage = serviceMessage;
        }
    }
}
