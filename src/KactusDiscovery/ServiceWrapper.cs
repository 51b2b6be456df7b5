using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Connects to the application server: valueA is its host and valueB its port. Channel is a
    /// net.tcp channel of the contract T, one session per channel.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> tFactory = new ChannelFactory<T>(
                new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            this.Channel = tFactory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
