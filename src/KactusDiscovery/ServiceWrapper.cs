using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private T channel;

        /// <param name="appServer">Application server: host or host:port.</param>
        /// <param name="serviceName">Name of the service on that server.</param>
        public ServiceWrapper(string appServer, string serviceName)
        {
            // The server's binding must also use transport security.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + appServer + "/" + serviceName));
            channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
