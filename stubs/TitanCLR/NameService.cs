// Stand-in for TitanCLR's name service client (the native Titan runtime, proprietary): the TNS
// lookup that Paas/Ad/TssHandler.cs makes, done through 011's NameService.
using System;
using System.Linq;
using PRIVITIA.Welfare.Common.TSS.Entities;
using Tss = PRIVITIA.Welfare.Common.TSS;

namespace TitanCLR
{
    public static class NameService
    {
        /// <summary>The TNS addresses, "host[:port]" separated by ',' or ';' (port 30710 when none).</summary>
        public static string Addresses { get; set; }

        /// <summary>The first enabled server of the given type that TNS knows.</summary>
        public static TnsServerInfo Lookup(string type)
        {
            var addresses = (Addresses ?? string.Empty).Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(address => new TnsServerAddress { Address = address });
            var server = new Tss.NameService(addresses).Lookup(type).FirstOrDefault(info => info.Enabled);
            if (server == null)
            {
                throw new Exception("No server of type " + type + " in the name service at " + Addresses);
            }
            return server;
        }
    }

    // Stand-in for TitanCLR's module definitions: the TNS server types of the Titan modules.
    public static class Configuration
    {
        public static class Definition
        {
            /// <summary>The central security server: TSS, registered in TNS as "tss".</summary>
            public const string ModuleCSS = "tss";
        }
    }
}
