// Stand-in for the log service (SysLog, audit log and API log over REST, SysLogWS over SOAP) that 001's log
// clients write to and browse: starts LogServer; on Enter stops and tells how many entries it kept.
// Usage: mono LogService.exe [port] [identity provider's address, e.g. http://127.0.0.1:8009/]
using System;

namespace LogService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8029;
            using (var server = new LogServer(port) { IdentityProvider = args.Length > 1 ? args[1] : null })
            {
                Console.WriteLine("LogService stand-in listening on " + server.Url + " - press Enter to stop");
                Console.ReadLine();
                Console.WriteLine(server.Store.Describe());
            }
        }
    }
}
