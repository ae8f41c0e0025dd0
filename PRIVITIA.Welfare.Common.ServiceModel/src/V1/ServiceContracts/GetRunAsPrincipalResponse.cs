/*
 * The data contract name and V1 namespace are given explicitly, so renaming the class leaves its
 * wire name unchanged. It carries a principal id and an actor string, and it is also marked
 * Serializable.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts
{
    [DataContract(Name = "GetRunAsPrincipalResponse", Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1")]
    [Serializable()]
    public class GetRunAsPrincipalResponse
    {
        [DataMember]
        public string PrincipalId { get; set; }

        [DataMember]
        public string Actor { get; set; }
    }
}
