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
        Failure,

        // not sent by the meta service: the call itself failed (Meta's ResetManager)
        Error
    }
}
