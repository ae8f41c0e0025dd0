/*
 * Request for BrowseLogItems; it adds a SysLogFilter to an external domain request.
 */
using System.ServiceModel;

using PRIVITIA.Welfare.Common.ServiceModel.Security;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class SysLogFilterRequest : ExternalDomainRequest
    {
        [MessageBodyMember]
        public SysLogFilter Filter { get; set; }
    }
}
