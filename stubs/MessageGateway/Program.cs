// Stand-in for the MessageGateway service: starts MessageGatewayServer; on Enter stops and lists the messages it kept.
// Usage: mono MessageGateway.exe [port]
using System;

namespace MessageGateway
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8005;
            using (var server = new MessageGatewayServer(port))
            {
                Console.WriteLine("MessageGateway stand-in listening on " + server.Url + "/" + MessageGatewayServer.ServicePath + " - press Enter to stop");
                Console.ReadLine();
                foreach (var m in server.Store.All())
                    Console.WriteLine(m.Id + " " + m.Message.Type + " to " + string.Join(",", m.Message.Recipients) + ": " + m.Message.Text);
            }
        }
    }
}
