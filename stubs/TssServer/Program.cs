// Stand-in for the TSS server program (tss.exe, proprietary): starts the in-memory server.
//   TssServer.exe [--port 2100] [--domain TSS] [--user name:password[:role1,role2]]...
using System;
using System.Threading;

namespace TssServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = 2100;
            var domain = "TSS";
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--domain")
                {
                    domain = args[i + 1];
                }
            }
            var store = new Store(domain);
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--user")
                {
                    var parts = args[i + 1].Split(':');
                    store.AddUser(parts[0], parts.Length > 1 ? parts[1] : "",
                        parts.Length > 2 ? parts[2].Split(',') : new string[0]);
                }
            }
            var server = new Server(port, store);
            server.Start();
            Console.WriteLine("TSS stand-in (domain {0}) listening on {1}", domain, server.Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
