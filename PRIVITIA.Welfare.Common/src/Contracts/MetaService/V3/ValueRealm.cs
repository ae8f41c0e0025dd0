using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    [Flags]
    public enum ValueRealm
    {
        [EnumMember] System = 1,
        [EnumMember] Domain = 2,
        // values set per user (WE.Deploy's LicenseFeatureActivator keeps licence feature lists so)
        [EnumMember] User = 4
    }
}
