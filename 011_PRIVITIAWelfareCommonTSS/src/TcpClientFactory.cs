using System.Net.Sockets;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.TSS
{
    /// <summary>
    /// Opens the plain TCP connections the TSS, TNS and TEV connections run over.
    /// </summary>
    internal class TcpClientFactory : ITcpClientFactory
    {
        public ITcpClient Create(string hostName, int port)
        {
            return new TcpClientWrapper(new TcpClient(hostName, port));
        }

        private class TcpClientWrapper : ITcpClient
        {
            private readonly TcpClient _client;

            public TcpClientWrapper(TcpClient client)
            {
                _client = client;
            }

            public NetworkStream GetStream() => _client.GetStream();

            public void Close() => _client.Close();

            public void Dispose() => Close();
        }
    }
}
