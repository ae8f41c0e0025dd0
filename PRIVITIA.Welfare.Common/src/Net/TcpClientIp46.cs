/*
 * A TCP connection to a host by name over IPv4 or IPv6: the host's addresses are tried in turn
 * (e.g. "localhost" as ::1 and 127.0.0.1) until one connects.
 */
using System.Net;
using System.Net.Sockets;

namespace PRIVITIA.Welfare.Common.Net
{
    public class TcpClientIp46 : ITcpClient
    {
        private readonly TcpClient _client;

        public TcpClientIp46(string hostName, int port)
        {
            SocketException lastError = null;
            foreach (IPAddress address in Dns.GetHostAddresses(hostName))
            {
                TcpClient client = new TcpClient(address.AddressFamily);
                try
                {
                    client.Connect(address, port);
                    _client = client;
                    return;
                }
                catch (SocketException ex)
                {
                    client.Close();
                    lastError = ex;
                }
            }
            throw lastError ?? new SocketException((int)SocketError.HostNotFound);
        }

        public NetworkStream GetStream()
        {
            return _client.GetStream();
        }

        public void Close()
        {
            _client.Close();
        }

        public void Dispose()
        {
            _client.Close();
        }
    }

}
