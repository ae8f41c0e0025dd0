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
            return new TcpClientIp46(hostName, port);
        }
    }
}
