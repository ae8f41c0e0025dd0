/*
 * Turns on TLS 1.1 and 1.2 for outgoing connections, keeping the protocols already enabled.
 */
using System.Net;

namespace PRIVITIA.Welfare.Common.Extensions
{
    public static class ServicePointManagerExtensions
    {
        public static void EnsureModernProtocols()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
    }
}
