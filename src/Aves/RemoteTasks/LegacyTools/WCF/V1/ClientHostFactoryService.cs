using System;
using System.Configuration;
using System.ServiceModel;
using Braranex.SDK;
using Braranex.Aves.RemoteTasks.LegacyTools.Utils;
using Braranex.Aves.RemoteTasks.LegacyTools.WCF.V1.Contracts;

namespace Braranex.Aves.RemoteTasks.LegacyTools.WCF.V1
{
    /// <summary>
    /// Crea il client WCF verso il servizio LegacyTools del processo di Aves
    /// </summary>
    public class ClientHostFactoryService : IDisposable
    {
        private DuplexChannelFactory<ILegacyToolsService> factory;

        /// <summary>
        /// Indirizzo del servizio del processo di Aves indicato: impostazione
        /// "LegacyToolsServiceAddress" del file di configurazione, con {0} al posto dell'ID del processo
        /// </summary>
        public static string GetLegacyToolsServiceAddress(int avesProcessID)
        {
            return string.Format(ConfigurationManager.AppSettings["LegacyToolsServiceAddress"], avesProcessID);
        }

        /// <summary>
        /// Client duplex verso il processo di Aves indicato; null se non è possibile crearlo
        /// </summary>
        public ILegacyToolsService CreateLegacyToolsClient(InstanceContext context, LegacyToolParentProcessInfo processInfo)
        {
            try
            {
                factory = new DuplexChannelFactory<ILegacyToolsService>(context,
                    new NetTcpBinding(SecurityMode.None),
                    new EndpointAddress(GetLegacyToolsServiceAddress(processInfo.AvesProcessID)));

                return factory.CreateChannel();
            }
            catch (Exception ex)
            {
                BasicMyApp.Logs.AppendError("Impossibile creare il client WCF", ex);
                return null;
            }
        }

        public void Dispose()
        {
            if (factory == null)
                return;

            try
            {
                factory.Close();
            }
            catch (Exception)
            {
                factory.Abort();
            }
        }
    }
}
