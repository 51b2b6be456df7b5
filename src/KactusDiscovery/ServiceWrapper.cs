using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Connects to the application server: pStServidor is its host and pStPuerto its port.
    /// Channel is a net.tcp channel of the contract T, one session per channel.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            ChannelFactory<T> tFactory = new ChannelFactory<T>(
                new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/"));
            this.Channel = tFactory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
