/*
 * Sends event messages to an event server over a connection opened once, in the constructor.
 * SendEvent serializes the protocol version and the message fields in a fixed order as one RPC
 * request, then reads the reply.
 */
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.Common.TSS.MessageProtocol;

namespace PRIVITIA.Welfare.Common.TSS
{
    public class EventService : IEventService
    {
        public readonly int EventServiceProtocolVersion = 2;

        private readonly IConnection _connection;


        public EventService(TnsServerAddress server)
        {
            _connection = new ConnectionFactory().ConnectTev(server.Host, server.Port);
        }

        public void SendEvent(EventServiceMessage eventServiceMessage)
        {
            // The server reads fields by position, so this order must not change: version,
            // command, id, data, from, to.
            var request = new MessageRequest()
                .AppendInt32(EventServiceProtocolVersion)
                .AppendLengthString(eventServiceMessage.Command)
                .AppendInt32(eventServiceMessage.Id)
                .AppendLengthString(eventServiceMessage.Data)
                .AppendLengthString(eventServiceMessage.From)
                .AppendLengthString(eventServiceMessage.To);

            var response = _connection.SendRpcRequest(request);
            // Called for its effect on the reply; any value it returns is discarded.
            response.ReadRpcResult();
        }
    }
}
