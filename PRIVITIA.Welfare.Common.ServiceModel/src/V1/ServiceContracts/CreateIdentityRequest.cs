/*
 * Request body that pairs a domain id with a string-to-string property dictionary; the dictionary
 * has no initializer, so it stays null unless set.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [MessageContract]
    public class CreateIdentityRequest
    {
        [MessageBodyMember]
        public String DomainId;
        [MessageBodyMember]
        public Dictionary<String, String> Properties;
    }
}
