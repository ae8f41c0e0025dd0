/*
 * A list of network segments such as "10.0.0.0/8,192.168.1.0/24,::1": each entry is an IPv4 or
 * IPv6 network in CIDR notation, or a single address. Exists says whether an address lies in one
 * of them; IPv4 addresses written as IPv6 (::ffff:a.b.c.d) count as IPv4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace PRIVITIA.Welfare.Common.Net
{
    public class NetworkSegments
    {
        private readonly List<KeyValuePair<IPAddress, int>> _segments = new List<KeyValuePair<IPAddress, int>>();

        public NetworkSegments()
        {
        }

        /// <param name="segments">Comma separated segments; null or empty gives an empty list</param>
        public NetworkSegments(string segments)
        {
            foreach (string entry in (segments ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                string[] parts = entry.Split('/');
                IPAddress network = Normalize(IPAddress.Parse(parts[0].Trim()));
                int prefixLength = parts.Length > 1 ? int.Parse(parts[1].Trim()) : network.GetAddressBytes().Length * 8;
                _segments.Add(new KeyValuePair<IPAddress, int>(network, prefixLength));
            }
        }

        public bool Exists(string address)
        {
            IPAddress ip;
            if (!IPAddress.TryParse((address ?? string.Empty).Trim(), out ip))
                return false;
            byte[] bytes = Normalize(ip).GetAddressBytes();
            return _segments.Any(segment => InSegment(bytes, segment.Key.GetAddressBytes(), segment.Value));
        }

        public override string ToString()
        {
            return string.Join(",", _segments.Select(s => s.Key + "/" + s.Value));
        }

        private static IPAddress Normalize(IPAddress address)
        {
            return address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address;
        }

        private static bool InSegment(byte[] address, byte[] network, int prefixLength)
        {
            if (address.Length != network.Length)
                return false;
            for (int bit = 0; bit < prefixLength && bit < address.Length * 8; bit++)
            {
                int mask = 0x80 >> (bit % 8);
                if ((address[bit / 8] & mask) != (network[bit / 8] & mask))
                    return false;
            }
            return true;
        }
    }
}
