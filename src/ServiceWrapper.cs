using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session-carrying WCF client channel to a service on a server (host:port), at
    /// net.tcp://{serverAddress}/{serviceName}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string serverAddress, string serviceName)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + serverAddress + "/" + serviceName));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; }
    }
}
