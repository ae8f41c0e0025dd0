using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable]
    [DataContract]
    public enum State
    {
        [EnumMember]
        Hidden = 0,
        [EnumMember]
        ReadOnly = 2,
        [EnumMember]
        Visible = 1
    }
}
