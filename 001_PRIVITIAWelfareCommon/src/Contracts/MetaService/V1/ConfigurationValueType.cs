using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable]
    [ DataContractAttribute]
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
        Password,

        // a value read from a meta xml file without a ValueType attribute: a plain string
        Scalar = String
    }
}
