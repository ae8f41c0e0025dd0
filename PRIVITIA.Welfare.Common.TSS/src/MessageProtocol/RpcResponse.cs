using PRIVITIA.Welfare.Common.TSS.Entities;

namespace PRIVITIA.Welfare.Common.TSS.MessageProtocol
{
    // A reply to a stream (rpc) request: the rpc result, then the data of the call.
    internal class RpcResponse : MessageResponse
    {
        public RpcResponse(MessageHeader header, byte[] data) : base(header, data)
        {
        }

        public RpcResult ReadRpcResult() => (RpcResult)ReadInt32();
    }
}
