/*
 * Reply body that maps string keys to int counts in a single dictionary part.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class GetIdentityCountResponse
    {
        [MessageBodyMember]
        public Dictionary<string, int> DomainCount { get; set; }
    }
}
