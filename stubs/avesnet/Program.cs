// Stand-in for Aves, the management program that hosts the LegacyTools WCF service.
// It hosts ILegacyToolsService at the address the client computes for this process id,
// prints each request with its fields and calls the client back. Given a command line,
// it starts that command as its child and exits with it; otherwise it runs until killed.
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Braranex.Aves.RemoteTasks.LegacyTools.DTOs.Requests;
using Braranex.Aves.RemoteTasks.LegacyTools.WCF.V1;
using Braranex.Aves.RemoteTasks.LegacyTools.WCF.V1.Contracts;

namespace AvesStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    class LegacyToolsService : ILegacyToolsService
    {
        public void ShowArchive(ShowArchiveRequestDTO request) { Process("ShowArchive", request); }
        public void SendArchiveViaMail(SendArchiveViaEmailRequestDTO request) { Process("SendArchiveViaMail", request); }
        public void DeleteArchive(DeleteArchiveRequestDTO request) { Process("DeleteArchive", request); }

        static void Process(string operation, object request)
        {
            Console.WriteLine(operation);
            foreach (var property in request.GetType().GetProperties())
            {
                object value = property.GetValue(request);
                if (value is IEnumerable && !(value is string))
                    value = string.Join(";", ((IEnumerable)value).Cast<object>());
                Console.WriteLine("  {0}={1}", property.Name, value);
            }
            OperationContext.Current.GetCallbackChannel<ILegacyToolsServiceCallback>().AvesHaveProcessedRequest();
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            string address = ClientHostFactoryService.GetLegacyToolsServiceAddress(System.Diagnostics.Process.GetCurrentProcess().Id);
            ServiceHost host = new ServiceHost(typeof(LegacyToolsService));
            host.AddServiceEndpoint(typeof(ILegacyToolsService), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            Console.WriteLine("avesnet in ascolto su " + address);

            if (args.Length == 0)
            {
                Thread.Sleep(Timeout.Infinite);
            }

            ProcessStartInfo startInfo = new ProcessStartInfo(args[0],
                string.Join(" ", args.Skip(1).Select(arg => arg.Contains(" ") ? "\"" + arg + "\"" : arg)));
            startInfo.UseShellExecute = false;
            Process child = System.Diagnostics.Process.Start(startInfo);
            child.WaitForExit();

            // The threads of the service host may keep the process alive for a while: end it now
            Environment.Exit(child.ExitCode);
        }
    }
}
