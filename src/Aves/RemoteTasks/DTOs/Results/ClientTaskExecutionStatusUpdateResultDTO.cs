/*
 * Result contract whose only data member is a ResultHeaderDTO. The ResultCodes constructor builds
 * that header from the code with null as its second argument; the other constructor takes a
 * ready-made header.
 */
using System.Runtime.Serialization;

namespace Braranex.Aves.RemoteTasks.DTOs.Results
{
    [DataContract]
    public class ClientTaskExecutionStatusUpdateResultDTO
    {
        [DataMember]
        public ResultHeaderDTO Header { get; set; }

        public ClientTaskExecutionStatusUpdateResultDTO() { }
        public ClientTaskExecutionStatusUpdateResultDTO(ResultCodes resultCode)
        {
            Header = new ResultHeaderDTO(resultCode, null);
        }
        public ClientTaskExecutionStatusUpdateResultDTO(ResultHeaderDTO header)
        {
            Header = header;
        }
    }
}
