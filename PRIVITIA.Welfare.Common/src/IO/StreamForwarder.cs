using System.IO;

namespace PRIVITIA.Welfare.Common.IO
{
    public class StreamForwarder
    {

        /// <summary>
        /// Reads/Writes from binary reader/writer a fixed amount of bytes.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="writer"></param>
        /// <param name="contentLength"></param>
        public static void ForwardBytes(BinaryReader reader, BinaryWriter writer, int contentLength)
        {
            // Loop through the input reader.
            byte[] buffer = new byte[8196];

            int bytes = 0;

            int read = 0;

            while (bytes < contentLength)
            {
                if ((contentLength - bytes) > 8196)
                {
                    read = reader.Read(buffer, 0, 8196);
                }
                else
                {
                    read = reader.Read(buffer, 0, contentLength - bytes);
                }
                if (read <= 0)
                {
                    break;
                }
                writer.Write(buffer, 0, read);
                bytes += read;
            }
        }

        /// <summary>
        /// Forwards all bytes from reader to writer
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="writer"></param>
        public static void CopyBytes(BinaryReader reader, BinaryWriter writer)
        {
            // Loop through the input reader.
            byte[] buffer = new byte[4096];
            int read = reader.Read(buffer, 0, buffer.Length);
            while (read > 0)
            {
                writer.Write(buffer, 0, read);
                read = reader.Read(buffer, 0, buffer.Length);
            }
        }
    }
}
