/*
 * A Connection over a caller-supplied stream that targets a progid service name held in a
 * constant; it adds nothing beyond construction.
 */
using System.IO;

namespace PRIVITIA.Welfare.Common.TSS
{
    internal class TnsConnection : Connection
    {
        private const string NameServiceService = "\\\\progid:Titan.QSecurityService.1";

        public TnsConnection(string hostname, Stream stream) :
            base(hostname, stream, NameServiceService)
        {
        }
    }
}
