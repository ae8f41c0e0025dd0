using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Velletec.TSS.Client.MessageProtocol;

namespace Velletec.TSS.Client
{
    /// <summary>A logged-in connection to a TSS server that sends simple requests.</summary>
    internal interface IConnection : IDisposable
    {
        Task<SimpleMessageResponse> SendSimpleRequestAsync(MessageRequest request);
    }

    /// <summary>Opens a connection to a TSS server and logs in to it.</summary>
    internal interface IConnectionFactory
    {
        Task<IConnection> CreateTssConnectionAsync(string hostName, int port, string userId, string password, string tssDomain);
    }

    /// <summary>Opens the TCP connection to a host.</summary>
    internal interface ITcpClientFactory
    {
        Task<TcpClient> CreateAsync(string hostName, int port);
    }
}
