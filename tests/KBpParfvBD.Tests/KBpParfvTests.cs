using System.Net;
using System.Net.Sockets;
using KBpParfvBD;
using Xunit;

namespace KBpParfvBD.Tests
{
    public class KBpParfvTests
    {
        static string FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        [Fact]
        public void ProgramLoginWithNoServerReturnsTheConnectionError()
        {
            KBpParfv server = new KBpParfv();
            string port = FreePort();
            server.Set_Appserver("localhost", port);

            Assert.Equal(0, server.ProgramLogin(new object[] { "usuario", "clave" }, out object data, out string error));
            Assert.Contains("net.tcp://localhost:" + port + "/KBpParfvWCF", error);
        }
    }
}
