/*
 * Parses a common reply prefix at construction: status, error code, length-prefixed error text and
 * a data length, in that order, leaving the stream at whatever follows.
 */
namespace Velletec.TSS.Client.MessageProtocol
{
    internal class SimpleMessageResponse : MessageResponse
    {
        public SimpleMessageResponse(MessageHeader header, byte[] data) : base(header, data)
        {
            ReturnStatus = MessageStream.ReadInt32();
            ErrorCode = MessageStream.ReadInt32();
            ErrorText = MessageStream.ReadLengthString();
            DataLength = MessageStream.ReadInt32();
        }

        public int ReturnStatus { get; }
        public int ErrorCode { get; }
        public string ErrorText { get; }
        public int DataLength { get; }
    }
}
