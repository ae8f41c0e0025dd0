// Stand-in for the TSS server's wire layer (proprietary Windows program): the framing that
// 011's Connection.cs / MessageStream.cs / Crypt.cs speak, seen from the server side.
using System;
using System.IO;
using System.Text;

namespace TssServer
{
    /// <summary>Frames: 16-byte header (id, length, control, key; big endian, the key field
    /// scrambled with the fixed header key) followed by the body scrambled with the key.</summary>
    internal static class Wire
    {
        public const uint HeaderId = 3141592653u;
        private const uint HeaderKey = 0x0AAAAAAA;
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        public static bool ReadFrame(Stream stream, out uint control, out byte[] body)
        {
            control = 0;
            body = null;
            var header = ReadExactly(stream, 16);
            if (header == null)
            {
                return false;
            }
            Crypt(header, 12, 4, HeaderKey, -1);
            if (BigEndian(header, 0) != HeaderId)
            {
                throw new IOException("bad header id");
            }
            control = BigEndian(header, 8);
            var key = BigEndian(header, 12);
            body = ReadExactly(stream, (int)BigEndian(header, 4)) ?? throw new IOException("short frame");
            if (key != 0)
            {
                Crypt(body, 0, body.Length, key, -1);
            }
            return true;
        }

        public static void WriteFrame(Stream stream, uint control, byte[] body)
        {
            var key = body.Length == 0 ? 0u : (uint)body.Length + (uint)Environment.TickCount | 1u;
            var frame = new Writer().UInt32(HeaderId).UInt32((uint)body.Length).UInt32(control).UInt32(key).Bytes(body).ToArray();
            Crypt(frame, 12, 4, HeaderKey, +1);
            if (key != 0)
            {
                Crypt(frame, 16, body.Length, key, +1);
            }
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        // The client's Crypt: a linear congruential key stream added (encrypt) or subtracted.
        private static void Crypt(byte[] data, int offset, int length, uint key, int sign)
        {
            var current = key;
            for (var i = 0; i < length; i++)
            {
                current = current * 1103515245 + 12345;
                data[offset + i] = (byte)(data[offset + i] + sign * (byte)(current / 65536 % 256));
            }
        }

        private static uint BigEndian(byte[] b, int at) =>
            (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);

        private static byte[] ReadExactly(Stream stream, int size)
        {
            var data = new byte[size];
            var done = 0;
            while (done < size)
            {
                var n = stream.Read(data, done, size - done);
                if (n <= 0)
                {
                    return null;
                }
                done += n;
            }
            return data;
        }

        public static string Text(byte[] b) => Latin1.GetString(b);
        public static byte[] Bytes(string s) => Latin1.GetBytes(s);
    }

    internal class Reader
    {
        private readonly byte[] _data;
        private int _at;

        public Reader(byte[] data)
        {
            _data = data;
        }

        public bool AtEnd => _at == _data.Length;

        public byte[] Bytes(int n)
        {
            if (n < 0 || _at + n > _data.Length)
            {
                throw new IOException("request too short");
            }
            var b = new byte[n];
            Array.Copy(_data, _at, b, 0, n);
            _at += n;
            return b;
        }

        public int Int32()
        {
            var b = Bytes(4);
            return b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3];
        }

        public uint UInt32() => (uint)Int32();

        public string LengthString() => Wire.Text(Bytes(Int32()));

        public string NullString()
        {
            var end = Array.IndexOf(_data, (byte)0, _at);
            var s = Wire.Text(Bytes((end < 0 ? _data.Length : end) - _at));
            if (end >= 0)
            {
                _at++;
            }
            return s;
        }
    }

    internal class Writer
    {
        private readonly MemoryStream _stream = new MemoryStream();

        public Writer Bytes(byte[] b)
        {
            _stream.Write(b, 0, b.Length);
            return this;
        }

        public Writer Int32(int v) => Bytes(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });

        public Writer UInt32(uint v) => Int32((int)v);

        public Writer LengthString(string s)
        {
            var b = Wire.Bytes(s ?? string.Empty);
            return Int32(b.Length).Bytes(b);
        }

        public Writer NullString(string s) => Bytes(Wire.Bytes(s)).Bytes(new byte[1]);

        public byte[] ToArray() => _stream.ToArray();
    }
}
