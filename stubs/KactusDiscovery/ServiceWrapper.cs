// Stand-in for the maker's KactusDiscovery library, which is not served by any registry.
// It holds only what KNmRDane calls: a WCF channel of contract T to the application server
// at net.tcp://{host}:{port}/{name of T}, over NetTcpBinding with no security.
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name)).CreateChannel();
        }
    }
}
