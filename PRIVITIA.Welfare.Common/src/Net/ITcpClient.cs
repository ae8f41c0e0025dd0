/*
 * Wraps a disposable TCP connection with its stream and Close, plus a factory that creates one for
 * a host and port.
 */
using System;
using System.Net.Sockets;

namespace PRIVITIA.Welfare.Common.Net
{
    public interface ITcpClient : IDisposable
    {
        NetworkStream GetStream();

        void Close();
    }

    public interface ITcpClientFactory
    {
        ITcpClient Create(string hostName, int port);
    }
}
