// Stand-in for the application server (see Servicio.cs): hosts it over net.tcp on the port given.
using System;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServiceHost tHost = new ServiceHost(typeof(Servicio));
            tHost.AddServiceEndpoint(typeof(IMensajes), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + args[0] + "/");
            tHost.Open();
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
