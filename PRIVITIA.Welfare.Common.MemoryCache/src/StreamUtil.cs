/*
 * Stream helpers for the text protocol: filling a buffer, reading up to a terminator under a size
 * cap, writing strings as UTF-8 by default, and discarding bytes.
 */
using System.IO;
using System.Text;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public static class StreamUtil
    {
        /// <summary>
        /// Repeats Read until the buffer is full or Read returns 0, so a count below buffer.Length
        /// means the stream ended.
        /// </summary>
        public static int ReadAll(this Stream stream, byte[] buffer)
        {
            int totalBytesRead;
            for (int bytesRead = totalBytesRead = stream.Read(buffer, 0, buffer.Length); bytesRead > 0 && totalBytesRead < buffer.Length; bytesRead = stream.Read(buffer, totalBytesRead, buffer.Length - totalBytesRead), totalBytesRead += bytesRead) ;
            return totalBytesRead;
        }

        public static byte[] ReadUntil(this Stream stream, byte end, MemoryStream result = null, long maxLength = -1)
        {
            MemoryStream mem = result ?? new MemoryStream();
            try
            {
                byte[] buffer = new byte[1];
                // Reads one byte at a time, so nothing after the terminator is consumed.
                while (ReadAll(stream, buffer) == 1)
                {
                    mem.Write(buffer, 0, 1);
                    // The check comes after the write: with maxLength 3, 'ab\n' returns, but
                    // 'abc\n' throws at the fourth byte.
                    if (maxLength > 0 && mem.Position > maxLength)
                    {
                        throw new LimitException(string.Format("Max read size limit {0} reached", maxLength), maxLength);
                    }
                    if (buffer[0] == end)
                    {
                        return mem.ToArray();
                    }
                }
                // At end of stream, the partial bytes, possibly none, are returned when the buffer
                // is internal; null is returned when the caller supplied one.
                return result == null ? mem.ToArray() : null;
            }
            finally
            {
                if (mem != result)
                {
                    mem.Dispose();
                }
            }
        }

        public static string ReadUntil(this Stream stream, char end, Encoding encoding = null, long maxLength = -1)
        {
            encoding = encoding ?? new UTF8Encoding();
            byte[] data = ReadUntil(stream, (byte)end, null, maxLength);
            // An empty read gives null; otherwise the string keeps the terminator.
            return data == null || data.Length == 0 ? null : encoding.GetString(data);
        }

        public static void Write(this Stream stream, string str, Encoding encoding = null)
        {
            encoding = encoding ?? new UTF8Encoding();
            byte[] buffer = encoding.GetBytes(str);
            stream.Write(buffer, 0, buffer.Length);
        }

        public static void Skip(this Stream stream, ref int amount)
        {
            byte[] buffer = new byte[4096];
            int read;
            do
            {
                // Reads at most 4096 bytes per pass, e.g. amount 10000 reads 4096, 4096, 1808. If
                // the stream ends first, amount keeps the unread count.
                read = stream.Read(buffer, 0, System.Math.Min(amount, buffer.Length));
                amount = amount - read;
            } while (read > 0 && amount > 0);
        }
    }
}
