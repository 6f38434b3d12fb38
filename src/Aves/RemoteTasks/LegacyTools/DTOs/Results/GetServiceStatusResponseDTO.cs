/*
 * Declares an empty LegacyRequestResultDTO base for results and GetServiceStatusResponseDTO. The
 * subclass adds a single AllOperationsAvailables flag, which stays false unless the constructor or
 * the property sets it.
 */
using System.Runtime.Serialization;

namespace Braranex.Aves.RemoteTasks.LegacyTools.DTOs.Results
{
    [DataContract]
    public class LegacyRequestResultDTO
    {
        public LegacyRequestResultDTO() { }
    }

    [DataContract]
    public class GetServiceStatusResponseDTO : LegacyRequestResultDTO
    {
        [DataMember]
        public bool AllOperationsAvailables { get; set; }

        public GetServiceStatusResponseDTO() { }
        public GetServiceStatusResponseDTO(bool allOperationsAvailables)
        {
            AllOperationsAvailables = allOperationsAvailables;
        }
    }
}
