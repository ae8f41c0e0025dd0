using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    [Flags]
    public enum MetaBindingType
    {
        [EnumMember]
        Unknown = 1,
        [EnumMember]
        Internal = 2,
        [EnumMember]
        Trusted = 4,
        [EnumMember]
        Domain = 8,
        [EnumMember]
        Public = 16,
        // a key bound to no typed contract (WE.Deploy's LicenseFeatureActivator derives feature keys so)
        [EnumMember]
        Untyped = 32
    }
}
