using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmDinduBD;
using Xunit;

// Mono loads WCF's configuration unsafely: two test classes building a ServiceHost at once can fail.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Hosts the application server stand-in on a free loopback port for the tests of one class.
    public class Server : IDisposable
    {
        public readonly int Port;
        public ServiceHost Host;

        public Server()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Host = AppServer.AppServerStub.Host(Port);
        }

        // As a COM caller does it: Set_Appserver, then ProgramLogin with the given login data.
        public KNmDindu Connect(object login)
        {
            var server = new KNmDindu();
            server.Set_Appserver("localhost", Port.ToString());
            object dataOut;
            string error;
            server.ProgramLogin(login, out dataOut, out error);
            return server;
        }

        public void Restart()
        {
            Host.Close();
            Host = AppServer.AppServerStub.Host(Port);
        }

        public void Dispose()
        {
            Host.Close();
        }
    }
}
