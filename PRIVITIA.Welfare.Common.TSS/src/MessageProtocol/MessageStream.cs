/*
 * Reads and writes a message wire format over a Stream: 32-bit integers in network (big-endian)
 * byte order, strings as ISO-8859-1 bytes with either a 4-byte length prefix or a zero terminator,
 * and a 16-byte header. Most methods take a key; a nonzero key runs the bytes through Crypt, and
 * zero leaves them as they are. Reads loop until the requested byte count arrives, and they throw
 * TssException on a short read or a negative string length. Dispose only flushes the wrapped
 * stream and leaves it open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using PRIVITIA.Welfare.Common.TSS.Exceptions;

namespace PRIVITIA.Welfare.Common.TSS.MessageProtocol
{
    internal class MessageStream : IDisposable
    {
        /// <summary>
        /// Upper bound on each Read call and on the temporary buffer size in ReadData.
        /// </summary>
        private const int ReadChunkSize = 81920;

        readonly Stream _stream;

        public MessageStream(Stream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Writes 16 bytes: Id, Length and Control unencrypted, then Key encrypted with the fixed
        /// Crypt.TssKey.
        /// </summary>
        public void WriteHeader(MessageHeader header)
        {
            WriteUInt32(header.Id, 0);
            WriteUInt32(header.Length, 0);
            WriteUInt32(header.Control, 0);
            WriteUInt32(header.Key, Crypt.TssKey);
        }

        /// <summary>
        /// With key 0 the bytes are written as given; any nonzero key passes the whole array to
        /// Crypt before writing.
        /// </summary>
        public void WriteData(byte[] data, uint key = 0)
        {
            if (key > 0)
            {
                var crypt = new Crypt(key);
                crypt.Encrypt(data, data.Length);
            }
            _stream.Write(data, 0, data.Length);
        }

        public void WriteByte(byte value, uint key = 0)
        {
            WriteData(new[] { value }, key);
        }

        /// <summary>
        /// The length prefix counts bytes, which equals characters for ISO-8859-1; characters
        /// outside that set become '?'. Both the prefix and the bytes use the key, e.g. "abc" with
        /// key 0 is written as 00 00 00 03 61 62 63.
        /// </summary>
        public void WriteLengthString(string value, uint key = 0)
        {
            byte[] data = Encoding.GetEncoding("ISO-8859-1").GetBytes(value);
            WriteInt32(data.Length, key);

            WriteData(data, key);
        }

        /// <summary>
        /// Never encrypted. A value containing a '\0' character would end early when read back by
        /// ReadNullString.
        /// </summary>
        public void WriteNullString(string value)
        {
            byte[] data = Encoding.GetEncoding("ISO-8859-1").GetBytes(value);
            WriteData(data);
            WriteData(new byte[1]);
        }

        public void WriteInt32(int value, uint key = 0)
        {
            // Byte order is swapped before GetBytes so the output is big-endian, e.g. 1 is written
            // as 00 00 00 01.
            WriteData(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value)), key);
        }

        public void WriteUInt32(uint value, uint key = 0)
        {
            // Values above int.MaxValue keep their bit pattern under the default unchecked cast,
            // e.g. 0xFFFFFFFF is written as FF FF FF FF.
            WriteData(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)value)), key);
        }

        /// <summary>
        /// Reads 16 bytes without a key, then decrypts bytes 4 to 15 (Length, Control, Key) with
        /// the fixed key; Id at offset 0 is used as read.
        /// </summary>
        public MessageHeader ReadHeader()
        {
            var data = ReadData(16, 0);

            // fixed key for header
            var crypt = new Crypt(Crypt.TssKey);
            crypt.Decrypt(data, 4, 12);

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
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ReadData(4, key), 0));
        }

        public uint ReadUInt32(uint key = 0)
        {
            return (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ReadData(4, key), 0));
        }

        /// <summary>
        /// A single Stream.Read may return fewer bytes than asked for, so the loop keeps reading
        /// until size bytes arrive or the stream returns 0. For example, size 100000 is read as
        /// 81920 bytes and then up to 18080 more.
        /// </summary>
        public byte[] ReadData(uint size, uint key)
        {
            byte[] buffer;

            // read all data, might need multiple reads to get all data
            long offset = 0;
            using (var received = new MemoryStream())
            {
                // The chunk is sized min(size, ReadChunkSize), so small reads don't allocate a
                // full chunk. Size 0 gives an empty chunk, the loop never runs, and an empty array
                // is returned.
                var chunk = new byte[(int)Math.Min(size, (uint)ReadChunkSize)];
                int count;
                while (offset < size &&
                       (count = _stream.Read(chunk, 0, (int)Math.Min((long)chunk.Length, size - offset))) > 0)
                {
                    received.Write(chunk, 0, count);
                    offset += count;
                }
                buffer = received.ToArray();
            }

            // The stream returned 0 before size bytes arrived.
            if (offset != size)
            {
                throw new TssException(string.Format("short read. requested {0} bytes from stream, got {1}", size, offset),
                                       new Exception("Read data failed"));
            }

            // Decryption runs once over the complete buffer, after all bytes have been read.
            if (key > 0)
            {
                var crypt = new Crypt(key);
                crypt.Decrypt(buffer, buffer.Length);
            }

            return buffer;
        }

        /// <summary>
        /// Reads one byte at a time up to a zero byte, which is consumed but not returned. If the
        /// stream ends first, the bytes read so far are returned without an error.
        /// </summary>
        public string ReadNullString()
        {
            var buffer = new List<byte>();
            var c = new byte[1];
            while (_stream.Read(c, 0, 1) == 1)
            {
                if (c[0] == 0) break;
                buffer.Add(c[0]);
            }
            return Encoding.GetEncoding("ISO-8859-1").GetString(buffer.ToArray());
        }

        public string ReadLengthString()
        {
            // The length prefix is always read without a key; a length of 0 gives an empty string.
            int length = ReadInt32();
            if (length < 0)
            {
                throw new TssException(string.Format("invalid string length {0} read from stream", length),
                                       new Exception("Read data failed"));
            }
            byte[] data = ReadData((uint)length, 0);

            return Encoding.GetEncoding("ISO-8859-1").GetString(data);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only flushes; the wrapped stream is not closed or disposed here.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                _stream.Flush();
            }
        }
    }
}
