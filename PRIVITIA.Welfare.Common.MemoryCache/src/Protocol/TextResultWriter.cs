/*
 * Writes a Result back in text-protocol form: an optional status line, then, when Objects is set,
 * each item followed by a closing END line, even for an empty list.
 */
using System.IO;

namespace PRIVITIA.Welfare.Common.MemoryCache.Protocol
{
    public class TextResultWriter : IResultWriter
    {
        public void Write(Stream stream, Result result)
        {
            if (!string.IsNullOrEmpty(result.Status))
            {
                StreamUtil.Write(stream, string.Format("{0}\r\n", result.Status), null);
            }
            if (result.Objects != null)
            {
                foreach (CacheObject obj in result.Objects)
                {
                    WriteObject(stream, obj);
                }
                StreamUtil.Write(stream, "END\r\n", null);
            }
        }

        private static void WriteObject(Stream stream, CacheObject obj)
        {
            // Items without data are key listings and become 'KEY name' lines.
            if (obj.Data == null)
            {
                StreamUtil.Write(stream, string.Format("KEY {0}\r\n", obj.Key), null);
                return;
            }
            // The cas field is left out when it is 0, which the reader turns back into 0: 'VALUE
            // foo 0 5', then the 5 bytes and a CR LF.
            StreamUtil.Write(stream, string.Format("VALUE {0} {1} {2}{3}\r\n", new object[]
            {
                obj.Key,
                obj.Flags,
                obj.Data.Length,
                (obj.Cas == 0L) ? "" : string.Format(" {0}", obj.Cas)
            }), null);
            stream.Write(obj.Data, 0, obj.Data.Length);
            StreamUtil.Write(stream, "\r\n", null);
        }
    }
}
