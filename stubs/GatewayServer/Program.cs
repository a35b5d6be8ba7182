// Starts the gateway stand-in (see GatewayHost.cs): GatewayServer.exe [port] [data folder]
using System;
using System.IO;

namespace GatewayServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 0;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            using (var host = new GatewayHost(data, port))
            {
                host.Start();
                Console.WriteLine(host.Address);
                Console.WriteLine("Serving " + data + "; press Enter to stop.");
                // Without a console (started in the background) it serves until it is killed.
                if (Console.ReadLine() == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
