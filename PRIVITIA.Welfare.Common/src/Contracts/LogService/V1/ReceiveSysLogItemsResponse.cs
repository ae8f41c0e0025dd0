/*
 * A message contract whose body returns a list of SysLogItem records; FailedItems stays null
 * unless it is set.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.LogService.V1
{
    [MessageContract]
    public class ReceiveSysLogItemsResponse
    {
        [MessageBodyMember]
        public List<SysLogItem> FailedItems { get; set; }
    }
}
