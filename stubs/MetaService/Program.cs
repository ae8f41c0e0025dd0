// Stand-in for the meta service (PRIVITIA.Welfare.Common.MetaService), the proprietary configuration server:
// starts MetaServiceServer on 127.0.0.1, optionally seeded from a meta xml file; stops on Enter.
// ConfigurationManager names it, so that the domain operations of an injected script reach it.
// Usage: mono MetaService.exe [port] [meta.xml]
using System;

namespace MetaService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 23610;
            var store = new MetaStore();
            if (args.Length > 1)
                store.LoadMetaXml(args[1]);
            using (var server = new MetaServiceServer(port, store))
            {
                // an injected script's domain operations (CreateDomain, ...) go to the meta service ConfigurationManager names: this one
                PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.MetaServiceUri = server.MetaServiceUri;
                Console.WriteLine("MetaService stand-in listening on " + server.MetaServiceUri + " - press Enter to stop");
                Console.ReadLine();
            }
        }
    }
}
