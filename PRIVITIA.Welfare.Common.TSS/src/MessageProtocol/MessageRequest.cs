/*
 * Builds the variable data part of a request by appending fields, in call order, to an in-memory
 * buffer through a MessageStream. Each Append returns the same request so calls can be chained,
 * and GetBytes copies out everything written so far.
 */
using System.IO;

namespace PRIVITIA.Welfare.Common.TSS.MessageProtocol
{
    // The variable data part of a request; same layout as 026's MessageRequest.
    internal class MessageRequest
    {
        private readonly MessageStream _messageStream;
        /// <summary>
        /// Kept beside the writer so GetBytes can reach the bytes the MessageStream wrote into it.
        /// </summary>
        private readonly MemoryStream _stream;

        public MessageRequest()
        {
            _stream = new MemoryStream();
            _messageStream = new MessageStream(_stream);
        }

        public MessageRequest AppendByte(byte value)
        {
            _messageStream.WriteByte(value);
            return this;
        }

        public MessageRequest AppendInt32(int value)
        {
            _messageStream.WriteInt32(value);
            return this;
        }

        public MessageRequest AppendLengthString(string value)
        {
            _messageStream.WriteLengthString(value);
            return this;
        }

        public MessageRequest AppendNullString(string value)
        {
            _messageStream.WriteNullString(value);
            return this;
        }

        public MessageRequest AppendUInt32(uint value)
        {
            _messageStream.WriteUInt32(value);
            return this;
        }

        /// <summary>
        /// MemoryStream.ToArray copies the whole buffer whatever the current position is, so this
        /// can be called at any point, and later appends keep extending the same buffer.
        /// </summary>
        public byte[] GetBytes()
        {
            return _stream.ToArray();
        }
    }
}
