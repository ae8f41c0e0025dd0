/*
 * Each value is its own bit from 1 to 16, so Internal | Trusted (2 | 4 = 6) differs from every
 * single member, and an unset value, 0, matches no name.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable]
    [DataContract]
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
        Public = 16
    }
}
