using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KBpParfvBD.Tests
{
    // Runs the application server's stand-in under mono on a free port.
    public sealed class Server : IDisposable
    {
        public readonly string Port = FreePort();
        Process process;

        public Server()
        {
            Start();
        }

        public static string FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        public void Start()
        {
            string bin = AppContext.BaseDirectory;
            // The configuration name, such as Debug, is the folder above the test output folder,
            // and the server is looked up under that same configuration.
            string configuration = new DirectoryInfo(bin).Parent.Name;
            string exe = Path.Combine(bin, "../../../../../stubs/KBpParfvServer/bin", configuration, "net48/KBpParfvServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port) { RedirectStandardInput = true, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();
        }

        public void Kill()
        {
            process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            process.WaitForExit();
        }
    }
}
