/*
 * A Connection over a caller-supplied stream that targets the "tev" service name and adds no other
 * behaviour.
 */
using System.IO;

namespace PRIVITIA.Welfare.Common.TSS
{
    internal class TevConnection : Connection
    {
        private static string _serviceName = "tev";

        public TevConnection(string host, Stream stream) :
            base(host, stream, _serviceName)
        {
        }
    }
}
