// Stand-in for the proprietary IMS integration host: starts ImsServer.
// Usage: mono ImsHost.exe [port] [seed file with lines "person id name", "group id description", "member groupId personId [changed]"]
using System;
using System.IO;

namespace ImsHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8023;
            using (var server = new ImsServer(port))
            {
                if (args.Length > 1)
                    server.Store.Load(File.ReadAllLines(args[1]));
                Console.WriteLine("IMS stand-in listening on " + server.Url + ImsServer.ServicePath + " - press Enter to stop");
                Console.ReadLine();
            }
        }
    }
}
