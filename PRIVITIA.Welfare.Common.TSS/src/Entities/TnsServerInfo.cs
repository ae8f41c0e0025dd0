using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    /// <summary>
    /// A server registered in the name service (TNS) with its addresses.
    /// </summary>
    public class TnsServerInfo
    {
        public TnsServerInfo()
        {
            Addresses = new List<TnsServerAddress>();
        }

        public bool Enabled { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Filter { get; set; }
        public List<TnsServerAddress> Addresses { get; private set; }

        /// <summary>The address to connect to: the first one reachable over a socket.</summary>
        public TnsServerAddress ServiceAddress =>
            Addresses.FirstOrDefault(a => a.Transport != TransportType.TransportPipe) ?? Addresses.FirstOrDefault();
    }
}
