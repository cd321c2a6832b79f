// Stand-in for the maker's KactusDiscovery library: opens a WCF channel to the Kactus application server.
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        // valueA: the server's base address (net.tcp://host:port); valueB: the service's name.
        public ServiceWrapper(string valueA, string valueB)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), valueA + "/" + valueB).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
