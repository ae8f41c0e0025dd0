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
        Visible = 1,

        // states of values of the import scripts and the installer, and the visibilities
        // (Default, User, Local) of the core meta service
        [EnumMember]
        Open = 3,
        [EnumMember]
        Locked = 4,
        [EnumMember]
        New = 5,
        [EnumMember]
        Initial = 6,
        [EnumMember]
        Current = 7,
        [EnumMember]
        NotVersioned = 8,
        [EnumMember]
        Unapproved = 9,
        [EnumMember]
        Enabled = 10,
        [EnumMember]
        Default = 11,
        [EnumMember]
        User = 12,
        [EnumMember]
        Local = 13,

        // states the installer writes its own values with: Good for a value it has set and
        // checked, CustomerAdmin for a value a customer's administrator may change
        [EnumMember]
        Good = 14,
        [EnumMember]
        CustomerAdmin = 15,

        // system values the deployment writes; its meta scripts write the same keys as Hidden
        System = Hidden,

        // the Control Center writes the environment's host roles as Active: a value shown, the same as Visible
        Active = Visible
    }
}
