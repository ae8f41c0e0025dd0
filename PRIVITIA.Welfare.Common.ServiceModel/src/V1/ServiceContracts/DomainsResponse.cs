/*
 * Response of ISysLogAdministration.GetDomains, listing domain identifiers as strings.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class DomainsResponse
    {
        [MessageBodyMember]
        public IEnumerable<string> DomainIds { get; set; }

    }
}
