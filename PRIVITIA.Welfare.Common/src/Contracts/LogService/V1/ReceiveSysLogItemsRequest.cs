/*
 * A message contract whose body is the list of SysLogItem records to be received.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [MessageContract]
    public class ReceiveSysLogItemsRequest
    {
        [MessageBodyMember]
        public List<SysLogItem> Items { get; set; }

        public ReceiveSysLogItemsRequest()
        {
            // The list starts empty, so callers can Add items without a null check.
            Items = new List<SysLogItem>();
        }
    }
}
