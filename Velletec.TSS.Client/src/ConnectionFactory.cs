/*
 * Opens a TssConnection to the host and port, then logs in with the given credentials and domain,
 * returning the connection only after login succeeds.
 */
using System;
using System.Threading.Tasks;

namespace Velletec.TSS.Client;

internal class ConnectionFactory : IConnectionFactory
{
    private readonly ITcpClientFactory _tcpClientFactory;

    public ConnectionFactory(ITcpClientFactory tcpClientFactory)
    {
        _tcpClientFactory = tcpClientFactory ?? throw new ArgumentNullException(nameof(tcpClientFactory));
    }

    public async Task<IConnection> CreateTssConnectionAsync(
        string hostName,
        int port,
        string userId,
        string password,
        string tssDomain)
    {
        // connect
        var connection = new TssConnection(_tcpClientFactory, hostName, port);

        // login
        try
        {
            await connection.SendLoginRequestAsync(userId, password, tssDomain);
        }
        catch
        {
            // A failed login disposes the connection before rethrowing, so the caller never
            // receives a half-open connection to clean up.
            connection.Dispose();
            throw;
        }
        
        // success - return connection
        return connection;
    }
}
