/*
 * The enums of the TSS client. Their numbers are the TSS wire protocol's, the same as the older
 * client's (PRIVITIA.Welfare.Common.TSS.Entities, part 011) where both name a value; the names
 * this client adds for one of those values are aliases and say so.
 */
using System;

namespace Velletec.TSS.Client.Abstractions
{
    public enum SecurityObjectType
    {
        All = 0,
        Configuration = 1,
        User = 2,
        Role = 3,
        Service = 4,
        Group = 5,
        Workstation = 6,
        Component = 7,
        Module = 8,
        External = 9,
        Sql = 10,
        Url = 11,
        Server = 12,
        Unknown = 13,
        SystemComponent = 14,
        ExternalRole = 15,
        ServiceOperation = 16,
        Organization = 17,
        LinkedUser = 18,
        FlowComponent = 19,
        // the script names (TSS_*/CSS_* in .imp files), same values as above
        TSS_ALL = All,
        TSS_CONFIG = Configuration,
        TSS_USER = User,
        TSS_ROLE = Role,
        TSS_SERVICE = Service,
        TSS_GROUP = Group,
        TSS_WKS = Workstation,
        TSS_COMPONENT = Component,
        TSS_MODULE = Module,
        TSS_EXTERNAL = External,
        TSS_SQLSTATEMENT = Sql,
        TSS_URL = Url,
        TSS_SERVER = Server,
        TSS_UNKNOWN = Unknown,
        TSS_SYSTEM_COMPONENT = SystemComponent,
        TSS_EXTERNAL_ROLE = ExternalRole,
        TSS_SERVICE_OPERATION = ServiceOperation,
        TSS_ORGANIZATION = Organization,
        TSS_FLOW_COMPONENT = FlowComponent,
        URL = Url,
        // the object that holds authorities (AddAuthority, SetLookIn): a role, same value as Role
        Subject = Role
    }

    [Flags]
    public enum OpenAttribute
    {
        // an open that asks for no access, used to test whether an object exists
        Invalid = 0,
        Read = 1,
        Write = 2,
        Authority = 4,
        Cache = 8,
        Clear = 16,
        Exclusive = 32,
        // flags of the delete request's open (DeleteObjectAsync), not in 011
        CreateIfUnknown = 64,
        UpdateFlags = 128,
        DeleteProtection = 256,
        Object = 512,
        // combinations the callers name
        Default = Read,
        TSS_O_READ = Read,
        OpenForRead = Read,
        OpenForWrite = Write,
        OpenForReadWrite = Read | Write,
        OpenForReadAuth = Read | Authority,
        OpenForWriteAuth = Write | Authority,
        OpenForWriteLocked = Write | Exclusive
    }

    [Flags]
    public enum ReadAttribute
    {
        None = 0,
        Private = 1,
        Workstation = 2,
        Role = 4,
        Public = 8,
        Global = 16,
        Cache = 32,
        Disk = 64,
        Cd = 128,
        Organization = 256,
        // not in 011
        UserValues = 512,
        UiProps = 1024,
        TSS_O_DECRYPT = 2048,
        TSS_O_INHERIT = 4096
    }

    [Flags]
    public enum WriteAttribute
    {
        Private = 1,
        Workstation = 2,
        Role = 4,
        Public = 8,
        Global = 16,
        // not in 011; the same bits as the ReadAttribute of that name
        UserValues = 512,
        UiProps = 1024,
        // the user's own values are the private ones, same value as Private
        User = Private,
        All = Private | Workstation | Role | Public | Global
    }

    [Flags]
    public enum EnumAttribute
    {
        Owner = 1,
        Descendent = 2,
        Deep = 4,
        SysObject = 8,
        ShowSys = 16,
        HideObject = 32,
        // not in 011
        InObject = 64,
        Explicit = 128,
        // the linked objects below the object, same value as Descendent; the whole tree, same as Deep
        Inherited = Descendent,
        Hierarchy = Deep
    }

    [Flags]
    public enum DeleteAttribute
    {
        All = 1,
        Object = 2,
        Containment = 4,
        Authority = 8,
        ObjectData = 16,
        // the object with everything linked to it, same value as All
        Delete = All
    }

    /// <summary>The status filter of the JSON listings (EnumAuthority2/EnumContainment2).</summary>
    public enum SecurityObjectStatus
    {
        All = 0,
        Enabled = 1,
        Disabled = 2
    }

    /// <summary>How several EnumFilter of one listing combine.</summary>
    public enum LogicOperator
    {
        And,
        Or
    }

    /// <summary>The attribute bits of an object row in the TSS database.</summary>
    [Flags]
    public enum SecurityObjectAttribute
    {
        None = 0
    }

    /// <summary>
    /// The code of a TSS status or of a script command's result. The server's codes are 011's
    /// TssStatus (0 none, 1 ok, ...); 011's script engine reports 1 for done and 0 for not done.
    /// </summary>
    public enum StatusCode
    {
        NoError = 0,
        Success = 1,
        LoginFailure = 22,  // TssStatus.LogonInvalidPassword
        InternalError = 40, // TssStatus.System
        ScriptEx = 49,      // TssStatus.HandledException
        // a result whose code is not shown (011: ImportStatus.DoNotDisplay)
        Unknown = int.MaxValue
    }
}
