using System;
using System.ServiceModel;
using Braranex.Aves.RemoteTasks.LegacyTools.WCF.V1.Contracts;

namespace Braranex.Aves.RemoteTasks.LegacyTools.WCF.V1
{
    /// <summary>
    /// Riceve da Aves l'avviso di richiesta elaborata e lo passa al gestore fornito
    /// <para />Il thread principale resta in attesa dell'avviso, quindi il callback non usa il suo
    /// contesto di sincronizzazione
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public class LegacyToolsServiceCallback : ILegacyToolsServiceCallback
    {
        public class OnAvesHaveProcessedRequestArgs : EventArgs { }

        private readonly EventHandler<OnAvesHaveProcessedRequestArgs> onAvesHaveProcessedRequest;

        public LegacyToolsServiceCallback(EventHandler<OnAvesHaveProcessedRequestArgs> onAvesHaveProcessedRequest)
        {
            this.onAvesHaveProcessedRequest = onAvesHaveProcessedRequest;
        }

        public void AvesHaveProcessedRequest()
        {
            onAvesHaveProcessedRequest(this, new OnAvesHaveProcessedRequestArgs());
        }
    }
}
