/*
 * Request body that names one identity by domain id and identity key, both plain string parts.
 */
using System;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class ExistsIdentityRequest
    {
        [MessageBodyMember]
        public String DomainId;
        [MessageBodyMember]
        public String IdentityKey;
    }
}
