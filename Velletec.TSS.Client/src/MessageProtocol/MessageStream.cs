/*
 * Reads and writes the wire format of messages over any Stream: 32-bit integers in big-endian
 * order, strings as ISO-8859-1 bytes after a length prefix or before a zero terminator, and a
 * 16-byte header of four integers. A read or write given a nonzero key runs its bytes through a
 * new Crypt made with that key, while a zero key leaves them unchanged. Synchronous and
 * asynchronous calls share one private implementation per direction, chosen by a sync flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Velletec.TSS.Client.Abstractions;

namespace Velletec.TSS.Client.MessageProtocol
{
    internal class MessageStream
    {
        private const uint MessageHeaderKey = 0x0AAAAAAA;
        private const string Iso8859Encoding = "ISO-8859-1";

        private readonly Stream _stream;

        public MessageStream(Stream stream)
        {
            _stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        public Task FlushAsync() => _stream.FlushAsync();

        public byte[] ReadData(uint size, uint key)
        {
            // With sync true the shared method never awaits, so the task is already complete when
            // GetResult is called and this path never waits on an async continuation.
            return ReadDataAsync(size, key, true).GetAwaiter().GetResult();
        }

        public Task<byte[]> ReadDataAsync(uint size, uint key)
        {
            return ReadDataAsync(size, key, false);
        }

        private async Task<byte[]> ReadDataAsync(uint size, uint key, bool sync)
        {
            // On seekable streams a short buffer fails before any read: asking for 8 bytes with 5
            // left throws "Requested 8 bytes from stream, got 5 bytes."
            if (_stream.CanSeek)
            {
                var available = Math.Max(0L, _stream.Length - _stream.Position);
                if (size > available)
                    throw new TssException($"Requested {size} bytes from stream, got {available} bytes.");
            }

            var data = new byte[size];
            var index = 0;
            int count;

            // A message without data (the server's login confirmation) reads nothing: a zero-byte
            // read of a socket waits for the next message.
            if (size == 0)
                return data;

            // A read may return fewer bytes than asked, so the loop keeps reading until the buffer
            // is full or a read returns 0 at end of stream. Any shortfall then throws with the
            // count actually read.
            do
            {
                if (sync)
                    count = _stream.Read(data, index, data.Length - index);
                else
                    count = await _stream.ReadAsync(data, index, data.Length - index);

                index += count;
            } while (count > 0 && data.Length > index);

            if (index != data.Length)
                throw new TssException($"Requested {size} bytes from stream, got {index} bytes.");

            if (key != 0)
            {
                var cipher = new Crypt(key);
                cipher.Decrypt(data, data.Length, 0);
            }

            return data;
        }

        public async Task<MessageHeader> ReadHeaderAsync()
        {
            // The 16 header bytes are read with no key. Afterwards only the four bytes at offset
            // 12, the Key field, are decrypted with MessageHeaderKey, matching WriteHeaderAsync,
            // which encrypts only Key.
            var data = await ReadDataAsync(16, 0);
            var cipher = new Crypt(MessageHeaderKey);

            cipher.Decrypt(data, 4, 12);

            return new MessageHeader
            {
                Id = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, 0)),
                Length = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, 4)),
                Control = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, 8)),
                Key = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, 12))
            };
        }

        public int ReadInt32(uint key = 0)
        {
            // BitConverter reads in host order, so NetworkToHostOrder turns the big-endian bytes
            // into the value: 00 00 01 02 gives 258.
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ReadData(4, key), 0));
        }

        public string ReadLengthString()
        {
            // A negative prefix throws. A zero prefix returns an empty string without reading
            // further, and otherwise each byte becomes one character under ISO-8859-1.
            var length = ReadInt32();
            if (length < 0)
                throw new TssException($"Invalid string length {length} in stream.");

            var data = ReadData((uint)length, 0);

            return Encoding.GetEncoding(Iso8859Encoding).GetString(data);
        }

        public string ReadNullString()
        {
            var buffer = new List<byte>();
            var c = new byte[1];

            // Reads straight from the underlying stream one byte at a time, with no key. The zero
            // terminator is consumed but not returned, and end of stream without a terminator
            // returns the bytes read so far.
            while (_stream.Read(c, 0, 1) == 1)
            {
                if (c[0] == 0)
                    break;

                buffer.Add(c[0]);
            }

            return Encoding.GetEncoding(Iso8859Encoding).GetString(buffer.ToArray());
        }

        public uint ReadUInt32(uint key = 0)
        {
            return (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ReadData(4, key), 0));
        }

        public void WriteByte(byte value, uint key = 0)
        {
            WriteData(new[] { value }, key);
        }

        public void WriteData(byte[] data, uint key = 0)
        {
            WriteDataAsync(data, key, true).GetAwaiter().GetResult();
        }

        public Task WriteDataAsync(byte[] data, uint key = 0)
        {
            return WriteDataAsync(data, key, false);
        }

        private async Task WriteDataAsync(byte[] data, uint key, bool sync)
        {
            if (key != 0)
            {
                var cipher = new Crypt(key);
                cipher.Encrypt(data, data.Length, 0);
            }

            if (sync)
                _stream.Write(data, 0, data.Length);
            else
                await _stream.WriteAsync(data, 0, data.Length);
        }

        public async Task WriteHeaderAsync(MessageHeader header)
        {
            await WriteUInt32Async(header.Id);
            await WriteUInt32Async(header.Length);
            await WriteUInt32Async(header.Control);
            await WriteUInt32Async(header.Key, MessageHeaderKey);
        }

        public void WriteInt32(int value, uint key = 0)
        {
            WriteData(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value)), key);
        }

        public void WriteLengthString(string value, uint key = 0)
        {
            // The prefix counts encoded bytes, not characters. When a key is given, both the
            // prefix and the text are encrypted, each by its own Crypt.
            var data = Encoding.GetEncoding(Iso8859Encoding).GetBytes(value);

            WriteInt32(data.Length, key);
            WriteData(data, key);
        }

        public void WriteNullString(string value)
        {
            var data = Encoding.GetEncoding(Iso8859Encoding).GetBytes(value);

            WriteData(data);
            WriteData(new byte[1]);
        }

        public void WriteUInt32(uint value, uint key = 0)
        {
            WriteUInt32Async(value, key, true).GetAwaiter().GetResult();
        }

        public Task WriteUInt32Async(uint value, uint key = 0)
        {
            return WriteUInt32Async(value, key, false);
        }

        private Task WriteUInt32Async(uint value, uint key, bool sync)
        {
            // The uint is cast to int only to reuse HostToNetworkOrder. In an unchecked context
            // the bit pattern is kept, so 4294967294 goes out as FF FF FF FE.
            return WriteDataAsync(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)value)), key, sync);
        }
    }
}
