using System.ServiceModel;

namespace KactusDiscovery
{
    // Opens the WCF channel of contract T at net.tcp://{host}:{port}/{T's name without its leading I}.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            // Substring(1) drops T's first letter, so IKBpParfvWCF gives the path /KBpParfvWCF.
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1));
            // Uses security mode None, so the host must use it too or the connection fails.
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
