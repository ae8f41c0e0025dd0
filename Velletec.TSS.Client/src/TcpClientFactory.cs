/*
 * Opens TCP connections to a host in one of two ways: by passing the host name straight to
 * TcpClient, or, by default, by resolving it to addresses and trying each one in turn. When
 * resolving, a literal IP is used as it is. A name is looked up through DNS, filtered by address
 * family and optionally reordered so a preferred family comes first. Environment variables, read
 * on every call, control the filtering and ordering. The first address that connects is returned.
 */
using Velletec.TSS.Client.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Velletec.TSS.Client
{
    internal class TcpClientFactory : ITcpClientFactory
    {
        /// <summary>
        /// When false, CreateAsync skips the address filtering, the ordering and the per-address
        /// retries.
        /// </summary>
        private readonly bool _useIp46;

        public TcpClientFactory()
            : this(useIp46: true)
        {
        }

        public TcpClientFactory(bool useIp46)
        {
            _useIp46 = useIp46;
        }

        public async Task<TcpClient> CreateAsync(string hostName, int port)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentException("The host name cannot be null or empty.", nameof(hostName));
            }

            if (!_useIp46)
            {
                TcpClient directClient = new TcpClient();
                try
                {
                    // The client is disposed on failure so a failed connect leaks no socket, and
                    // the original exception is rethrown.
                    await directClient.ConnectAsync(hostName, port);
                }
                catch
                {
                    directClient.Dispose();
                    throw;
                }
                return directClient;
            }

            IEnumerable<IPAddress> hostAddresses = GetFilteredHostAddresses(hostName);

            // A failure on one address is swallowed so the next one is tried. If the list is empty
            // or every attempt fails, a bare SocketException is thrown that carries no detail from
            // the individual failures.
            foreach (IPAddress address in hostAddresses)
            {
                TcpClient client = null;
                try
                {
                    client = new TcpClient();

                    await client.ConnectAsync(address.ToString(), port);

                    return client;
                }
                catch
                {
                    client?.Dispose();
                }
            }

            throw new SocketException();
        }

        private static IEnumerable<IPAddress> GetFilteredHostAddresses(string hostName)
        {
            // A literal address bypasses DNS and ignores the family filter and preferred-order
            // settings.
            if (IPAddress.TryParse(hostName, out var ipAddress))
            {
                return new[] { ipAddress };
            }

            return SortHostAddresses(FilterHostAddresses(Dns.GetHostAddresses(hostName)));
        }

        private static IEnumerable<IPAddress> FilterHostAddresses(IEnumerable<IPAddress> ipAddresses)
        {
            bool includeIpv4 = false;
            bool includeIpv6 = false;

            // IPv6 is opt-in. With the IPv6 enable variable unset or empty, only IPv4 addresses
            // pass. Once it is set, each family passes unless its own disable variable is set, and
            // disabling both throws.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TITAN_LOOKUP_IPV6_ENABLE")))
            {
                includeIpv4 = true;
                includeIpv6 = false;
            }
            else
            {
                includeIpv4 = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TITAN_LOOKUP_IPV4_DISABLE"));
                includeIpv6 = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TITAN_LOOKUP_IPV6_DISABLE"));
            }

            if (!includeIpv4 && !includeIpv6)
            {
                throw new ArgumentException("Setting both TITAN_LOOKUP_IPV4_DISABLE and TITAN_LOOKUP_IPV6_DISABLE is not supported.");
            }

            return ipAddresses.Where(
                ip => (includeIpv4 && ip.AddressFamily == AddressFamily.InterNetwork) ||
                      (includeIpv6 && ip.AddressFamily == AddressFamily.InterNetworkV6));
        }

        private static IEnumerable<IPAddress> SortHostAddresses(IEnumerable<IPAddress> ipAddresses)
        {
            string preferred = Environment.GetEnvironmentVariable("TITAN_LOOKUP_PREFERRED");
            if (string.IsNullOrEmpty(preferred))
            {
                return ipAddresses;
            }

            AddressFamily preferredAddressFamily;
            // The preference is matched case-insensitively, so IPv4 is accepted, and any value
            // other than ipv4 or ipv6 throws.
            preferred = preferred.ToLowerInvariant();
            switch (preferred)
            {
                case "ipv4":
                    preferredAddressFamily = AddressFamily.InterNetwork;
                    break;
                case "ipv6":
                    preferredAddressFamily = AddressFamily.InterNetworkV6;
                    break;
                default:
                    throw new ArgumentException("TITAN_LOOKUP_PREFERRED value " + preferred + " not supported. Only ipv4 and ipv6 supported.");
            }

            var ipAddressList = ipAddresses.ToList();
            // For example, with preference ipv4 and lookup results [an IPv6 address, an IPv4
            // address], the comparator returns -1 for the IPv4 entry, so it moves to the front.
            // Addresses of the same family are compared by their bytes.
            ipAddressList.Sort((lhs, rhs) =>
            {
                if (lhs.AddressFamily == rhs.AddressFamily)
                {
                    return lhs.GetAddressBytes().CompareTo(rhs.GetAddressBytes());
                }

                return lhs.AddressFamily == preferredAddressFamily ? -1 : 1;
            });

            return ipAddressList;
        }
    }
}
