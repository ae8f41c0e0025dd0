/*
 * Same shape as the identity creation request: a domain id plus a property dictionary that is null
 * until assigned.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class CreatePrincipalRequest
    {
        [MessageBodyMember]
        public String DomainId;
        [MessageBodyMember]
        public Dictionary<string, string> Properties;
    }
}
