/*
 * Reads the fields of a reply's data in the order they were written, each call consuming its bytes
 * from an in-memory stream over that data. Subclasses read their fixed leading fields in their
 * constructors before callers read the rest.
 */
using System;
using System.IO;
using PRIVITIA.Welfare.Common.TSS.Entities;

namespace PRIVITIA.Welfare.Common.TSS.MessageProtocol
{
    // Reads the fields of a reply in order; same as 026's MessageResponse plus ReadTransportType.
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

        /// <summary>
        /// True once reads have consumed every byte of the data.
        /// </summary>
        public bool EndOfData => Stream.Position == Stream.Length;

        /// <summary>
        /// Booleans travel as 32-bit integers, and any nonzero value reads as true, e.g. 2 gives
        /// true.
        /// </summary>
        public bool ReadBool() => ReadInt32() != 0;

        public int ReadInt32() => MessageStream.ReadInt32();

        public string ReadLengthString() => MessageStream.ReadLengthString();

        public string ReadNullString() => MessageStream.ReadNullString();

        /// <summary>
        /// The integer is cast without a range check, so a code outside the enum gives an undefined
        /// enum value rather than an exception.
        /// </summary>
        public TssResult ReadTssResult() => (TssResult)ReadInt32();

        public TransportType ReadTransportType() => (TransportType)ReadInt32();

        public uint ReadUInt32() => MessageStream.ReadUInt32();
    }
}
