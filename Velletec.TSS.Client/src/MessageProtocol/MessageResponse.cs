/*
 * Wraps a received data buffer for sequential reading: each Read call consumes the next value from
 * a MemoryStream over the buffer, in stream order and with no key. EndOfData turns true once every
 * byte has been consumed.
 */
using System;
using System.IO;
using Velletec.TSS.Client.Entities;

namespace Velletec.TSS.Client.MessageProtocol
{
    internal class MessageResponse
    {
        public MessageResponse(MessageHeader header, byte[] data)
        {
            Header = header ?? throw new ArgumentNullException(nameof(header));
            Stream = new MemoryStream(data);
            MessageStream = new MessageStream(Stream);
        }

        protected MessageHeader Header { get; }

        protected Stream Stream { get; }

        protected MessageStream MessageStream { get; }

        public bool EndOfData => Stream.Position == Stream.Length;

        public bool ReadBool() => ReadInt32() != 0;

        public int ReadInt32() => MessageStream.ReadInt32();

        public string ReadLengthString() => MessageStream.ReadLengthString();

        public string ReadNullString() => MessageStream.ReadNullString();

        /// <summary>
        /// The int is cast without checking that it is a defined TssResult, so unknown codes pass
        /// through as plain numbers.
        /// </summary>
        public TssResult ReadTssResult() => (TssResult)ReadInt32();

        public uint ReadUInt32() => MessageStream.ReadUInt32();
    }
}
