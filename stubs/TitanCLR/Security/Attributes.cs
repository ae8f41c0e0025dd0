// Stand-in for TitanCLR.Security's object types and flags (the native Titan runtime, proprietary):
// the members TssHandler uses, and how each maps onto 011's protocol.
using System;
using Tss = PRIVITIA.Welfare.Common.TSS.Entities;

namespace TitanCLR.Security
{
    public enum ObjectType
    {
        User = Tss.SecurityObjectType.User,
        Role = Tss.SecurityObjectType.Role,
        // the configuration and table objects ("TCC.Konfiguration", "TSS.TssIdTabell")
        Unit = Tss.SecurityObjectType.Service
    }

    [Flags]
    public enum OpenAttribute
    {
        Read = 1,
        Write = 2,
        // open the object as found from the domain's root; 011's open request has no such flag
        Parent = 0x100
    }

    public enum DeleteAttribute
    {
        // the object with its links to other objects and its data
        DeleteReferences
    }

    public enum EnumAttribute
    {
        // every object below, however deep
        All
    }

    public enum ReadAttribute
    {
        // the object's own data
        TitanData
    }

    internal static class Map
    {
        public static Tss.SecurityObjectType Type(ObjectType type)
        {
            return (Tss.SecurityObjectType)type;
        }

        public static Tss.OpenAttribute Open(OpenAttribute attribute)
        {
            return (Tss.OpenAttribute)(attribute & (OpenAttribute.Read | OpenAttribute.Write));
        }

        public static Tss.DeleteAttribute Delete(DeleteAttribute attribute)
        {
            return Tss.DeleteAttribute.All;
        }

        public static Tss.EnumAttribute Enum(EnumAttribute attribute)
        {
            return Tss.EnumAttribute.Descendent | Tss.EnumAttribute.Deep;
        }

        public static Tss.ReadAttribute Read(ReadAttribute attribute)
        {
            return Tss.ReadAttribute.Global;
        }
    }
}
