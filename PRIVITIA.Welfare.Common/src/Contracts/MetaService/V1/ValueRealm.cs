using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable]
    [DataContract]
    public enum ValueRealm
    {
        [EnumMember] System = 1,
        [EnumMember] Domain = 2,
        // a key with values both in the system domain and in each domain
        [EnumMember] SystemDomain = System | Domain
    }
}
