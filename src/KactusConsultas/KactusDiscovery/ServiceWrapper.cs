using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStServicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(), new EndpointAddress("net.tcp://" + pStServidor + "/" + pStServicio));
            Channel = factory.CreateChannel();
        }
    }
}
