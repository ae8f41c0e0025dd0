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

        [EnumMember]
        Property,
        [EnumMember]
        Uri,
        [EnumMember]
        Entity,
        [EnumMember]
        Reference,
        [EnumMember]
        Structure,
        [EnumMember]
        Entry,

        // a value read from a meta xml file without a ValueType attribute: a plain string
        Scalar = String,

        // the names the core meta service uses for Undefined, String, Int and Node
        Unspecified = Undefined,
        Text = String,
        Number = Int,
        Group = Node
    }
}
