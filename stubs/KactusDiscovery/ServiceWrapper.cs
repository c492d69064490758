// Stand-in for the KactusDiscovery client library, which can't be had here: it builds the WCF
// channel to the application server from its host name (valueA) and TCP port (valueB).
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
