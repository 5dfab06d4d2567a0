using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session-carrying WCF client channel to the service valueB on the server valueA
    /// (host:port), at net.tcp://{valueA}/{valueB}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; }
    }
}
