/*
 * Request body that identifies an identity by domain id and identity key, the same fields as the
 * existence check.
 */
using System;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class RemoveIdentityRequest
    {
        [MessageBodyMember]
        public String DomainId;
        [MessageBodyMember]
        public String IdentityKey;
    }
}
