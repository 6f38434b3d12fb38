using System.ServiceModel;
using Braranex.Aves.RemoteTasks.LegacyTools.DTOs.Requests;

namespace Braranex.Aves.RemoteTasks.LegacyTools.WCF.V1.Contracts
{
    /// <summary>
    /// Servizio esposto da Aves per le richieste dei vecchi strumenti; al termine Aves
    /// avvisa il client tramite il callback
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ILegacyToolsServiceCallback))]
    public interface ILegacyToolsService
    {
        [OperationContract(IsOneWay = true)]
        void ShowArchive(ShowArchiveRequestDTO request);

        [OperationContract(IsOneWay = true)]
        void SendArchiveViaMail(SendArchiveViaEmailRequestDTO request);

        [OperationContract(IsOneWay = true)]
        void DeleteArchive(DeleteArchiveRequestDTO request);
    }

    public interface ILegacyToolsServiceCallback
    {
        /// <summary>
        /// La richiesta è stata elaborata da Aves
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AvesHaveProcessedRequest();
    }
}
