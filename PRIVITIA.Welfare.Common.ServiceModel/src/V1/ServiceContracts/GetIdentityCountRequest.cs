/*
 * Request body with a Unique flag and a list of domain ids; both are properties, and the list is
 * null unless set.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class GetIdentityCountRequest
    {
        [MessageBodyMember]
        public bool Unique { get; set; }
        [MessageBodyMember]
        public List<string> DomainIds { get; set; }
    }
}
