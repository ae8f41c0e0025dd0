/*
 * Opens a TCP client to a host and port and wraps its stream in one of three connection types.
 * Each Connect method follows the same pattern: create the client, build the connection inside
 * try, and on any exception log a warning when SysLog is initialized, dispose the client and
 * rethrow. A failure while creating the client itself happens before the try, so it is neither
 * logged nor cleaned up here.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.TSS
{
    internal class ConnectionFactory : IConnectionFactory
    {
        private readonly ITcpClientFactory _tcpClientFactory;

        public ConnectionFactory()
        {
            _tcpClientFactory = new TcpClientFactory();
        }

        public IConnection ConnectTss(string host, int port, string username, string password, string domain)
        {
            // On success the client is not disposed, because the returned connection reads and
            // writes its stream.
            ITcpClient tcpClient = _tcpClientFactory.Create(host, port);
            try
            {
                return new TssConnection(host, tcpClient.GetStream(), username, password, domain);
            }
            catch (Exception x)
            {
                if(SysLog.IsInitialized)
                {
                    // The password is never logged; asterisks appear in its place in the message.
                    SysLogBase log =
                        new SysLog("PRIVITIA.Welfare.Common.TSS", ConfigurationManager.SystemDomainId);
                    log.ReportWarning(
                        string.Format("Failed to create TssConnection({0}, {1}, {2}, '********', {3}) due to: {4}",
                            host, port, username, domain, x.Message), x);
                }
                // The client is disposed only if it implements IDisposable, which ITcpClient does
                // not guarantee.
                IDisposable disposableClient = tcpClient as IDisposable;
                if (disposableClient != null) disposableClient.Dispose();
                // A bare throw passes the original exception and its stack trace on to the caller.
                throw;
            }
        }

        public IConnection ConnectTns(string host, int port)
        {
            ITcpClient tcpClient = _tcpClientFactory.Create(host, port);
            try
            {
                return new TnsConnection(host, tcpClient.GetStream());
            }
            catch (Exception x)
            {
                if (SysLog.IsInitialized)
                {
                    SysLogBase log =
                        new SysLog("PRIVITIA.Welfare.Common.TSS", ConfigurationManager.SystemDomainId);
                    log.ReportWarning(
                        string.Format("Failed to create TnsConnection({0}, {1}) due to: {2}", host, port, x.Message), x);
                }
                IDisposable disposableClient = tcpClient as IDisposable;
                if (disposableClient != null) disposableClient.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Same steps as ConnectTns, except that it builds a TevConnection.
        /// </summary>
        public IConnection ConnectTev(string host, int port)
        {
            ITcpClient tcpClient = _tcpClientFactory.Create(host, port);
            try
            {
                return new TevConnection(host, tcpClient.GetStream());
            }
            catch (Exception x)
            {
                if (SysLog.IsInitialized)
                {
                    SysLogBase log =
                        new SysLog("PRIVITIA.Welfare.Common.TSS", ConfigurationManager.SystemDomainId);
                    log.ReportWarning(
                        string.Format("Failed to create TevConnection({0}, {1}) due to: {2}", host, port, x.Message), x);
                }
                IDisposable disposableClient = tcpClient as IDisposable;
                if (disposableClient != null) disposableClient.Dispose();
                throw;
            }
        }
    }
}
