using System.Globalization;

namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    /// <summary>
    /// An address of a server registered in the name service (TNS), "host:port".
    /// </summary>
    public class TnsServerAddress
    {
        public string Address { get; set; }
        public TransportType Transport { get; set; }
        public string ListenerType { get; set; }
        public string Proxy { get; set; }

        public string Host
        {
            get
            {
                var i = Address.LastIndexOf(':');
                return i < 0 ? Address : Address.Substring(0, i);
            }
        }

        /// <summary>The port after the last colon; 0 when the address has none.</summary>
        public int Port
        {
            get
            {
                var i = Address.LastIndexOf(':');
                return i < 0 ? 0 : int.Parse(Address.Substring(i + 1), CultureInfo.InvariantCulture);
            }
        }
    }
}
