using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [Serializable]
    [DataContract]
    public enum MetaServiceResultCode
    {
        [EnumMember]
        Success,

        [EnumMember]
        SuccessWithInfo,

        [EnumMember]
        Failure
    }
}
