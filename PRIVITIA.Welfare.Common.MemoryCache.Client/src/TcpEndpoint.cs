/*
 * Holds a host name and a port, with no validation.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
    public class TcpEndpoint
    {
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
