/*
 * Request message whose body sends a sequence of SysLogItem log entries as one part.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class LogRequest
    {
        [MessageBodyMember]
        public IEnumerable<SysLogItem> Items { get; set; }
    }
}
