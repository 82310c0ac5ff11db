using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Creates a WCF session channel of contract T to the application server at
    /// net.tcp://host:port/. The channel opens on its first call.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly T channel;

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
