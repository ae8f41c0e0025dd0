/*
 * Internal contract for talking to TSS, TNS and TEV servers. The factory opens one connection per
 * service kind, and each connection sends either simple messages or rpc calls until it is closed
 * or disposed.
 */
using System;
using PRIVITIA.Welfare.Common.TSS.MessageProtocol;

namespace PRIVITIA.Welfare.Common.TSS
{
    internal interface IConnection : IDisposable
    {
        void Close();
        SimpleMessageResponse SendSimpleRequest(MessageRequest request);
        RpcResponse SendRpcRequest(MessageRequest request);
    }

    internal interface IConnectionFactory
    {
        IConnection ConnectTss(string host, int port, string username, string password, string domain);
        IConnection ConnectTns(string host, int port);
        IConnection ConnectTev(string host, int port);
    }
}
