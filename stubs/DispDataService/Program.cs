// Stand-in of the DispDataService host program: serves GeneralDispData over net.tcp (security none,
// reliable session) at net.tcp://127.0.0.1:<port>/dispdataservice/GeneralDispData.
// Start: mono DispDataService.exe [port]   (port 22799 by default, as WcfDispDataHostSettings)
using System;
using System.ServiceModel;
using System.Threading;

namespace DispDataServiceStub
{
    public static class Program
    {
        public static ServiceHost Start(string hostName, int port)
        {
            var host = new ServiceHost(typeof(GeneralDispData), new Uri(string.Format("net.tcp://{0}:{1}/dispdataservice", hostName, port)));
            host.AddServiceEndpoint(typeof(IGeneralDispData), new NetTcpBinding(SecurityMode.None, true), "GeneralDispData");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 22799;
            ServiceHost host = Start("127.0.0.1", port);
            Console.WriteLine("DispDataService stand-in at net.tcp://127.0.0.1:{0}/dispdataservice/GeneralDispData, Enter stops it", port);
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Abort();
        }
    }
}
