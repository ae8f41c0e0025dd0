/*
 * Shared message body for the access and refresh token creation requests: client id, domain id,
 * lifetime, string properties and scope, all as public fields.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class CreateTokenRequest
    {
        [MessageBodyMember]
        public string ClientId;
        
        [MessageBodyMember]
        public string DomainId;

        /// <summary>
        /// Lifetime is a TimeSpan value, so a request that never sets it sends a zero-length span.
        /// </summary>
        [MessageBodyMember]
        public TimeSpan Lifetime;
        
        [MessageBodyMember]
        public Dictionary<string, string> Properties;

        [MessageBodyMember]
        public string Scope;
    }
}
