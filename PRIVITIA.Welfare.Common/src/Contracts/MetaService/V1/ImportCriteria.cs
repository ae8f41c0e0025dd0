using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V1
{
    [Serializable]
    [DataContract]
    public enum ImportCriteria
    {
        [EnumMember]
        AddValue,

        [EnumMember]
        AddValueOnce,

        [EnumMember]
        SetValueState,

        // the names import scripts use: Once for AddValueOnce, State for SetValueState
        Once = AddValueOnce,
        State = SetValueState
    }
}
