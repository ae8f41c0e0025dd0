/*
 * Values are numbered 0 to 8 in declaration order, the same numbers the V1 enum gives its first
 * nine members, so casting between the two keeps these types.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public enum ConfigurationValueType
    {
        [EnumMember]
        Undefined,
        [EnumMember]
        Node,
        [EnumMember]
        List,

        [EnumMember]
        String,
        [EnumMember]
        Int,
        [EnumMember]
        DateTime,
        [EnumMember]
        Bool,
        [EnumMember]
        Html,
        [EnumMember]
        Password
    }
}
