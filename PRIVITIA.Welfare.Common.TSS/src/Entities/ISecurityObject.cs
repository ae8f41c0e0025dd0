/*
 * Defines the contract for one security object handed out by ISecurityService.CreateObject and
 * OpenObject, along with the enums passed to it and to the service. An object is known by Id and
 * Type. It stores string or int values under a section and key, scoped either by ReadAttribute or
 * WriteAttribute flags or relative to another ISecurityObject. Containment and authority links
 * join objects and are listed back as Containment and Authority items. Objects can be released
 * through Dispose or the explicit Close.
 */
namespace PRIVITIA.Welfare.Common.TSS.Entities {
    public interface ISecurityObject: System.IDisposable {
        string Id { get; }
        SecurityObjectType Type { get; }
        uint Pointer { get; }
        void Close();
        /// <summary>
        /// Read and Write each come in four overloads: a string or int value, scoped either by
        /// attribute flags or by a second object in place of the flags.
        /// </summary>
        string Read(string section, string key, string defaultValue, ReadAttribute attributes);
        int Read(string section, string key, int defaultValue, ReadAttribute attributes);
        string Read(string section, string key, string defaultValue, PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject obj);
        int Read(string section, string key, int defaultValue, PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject obj);
        bool Write(string section, string key, string value, WriteAttribute attributes);
        bool Write(string section, string key, int value, WriteAttribute attributes);
        bool Write(string section, string key, string value, PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject obj);
        bool Write(string section, string key, int value, PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject obj);
        /// <summary>
        /// Enum takes the caller's collection as its result and signals success through its bool
        /// return, whereas GetDataItems hands back a sequence for the same section and key.
        /// </summary>
        bool Enum(System.Collections.Generic.ICollection<DataItem> result, string section, string key, EnumAttribute attributes);
        bool AddContainment(PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject obj);
        bool RemoveContainment(PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject obj);
        System.Collections.Generic.IEnumerable<Containment> GetContainments(string id, SecurityObjectType type, EnumAttribute attributes);
        bool AddAuthority(PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject obj);
        bool RemoveAuthority(PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject obj);
        System.Collections.Generic.IEnumerable<Authority> GetAuthorities(string id, SecurityObjectType type, EnumAttribute attributes);
        System.Collections.Generic.IEnumerable<Authority> GetAuthorities(
            string id,
            string section,
            string key,
            string value,
            SecurityObjectType type,
            EnumAttribute attributes
        );
        System.Collections.Generic.IEnumerable<DataItem> GetDataItems(string section, string key, ReadAttribute attributes);
        System.Collections.Generic.IEnumerable<DataItem> GetDataItems(
            string section,
            string key,
            PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject obj
        );
        /// <summary>
        /// filters maps an int key to a list of strings, while GetLifecareDataAnyUrl takes a single
        /// filter string instead and answers only with a bool.
        /// </summary>
        System.Collections.Generic.List<string> GetLifecareData(
            string userId,
            System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<string>> filters
        );
        System.Collections.Generic.List<string> GetLifecareDataForRole(
            string userId,
            string role,
            System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<string>> filters
        );
        bool GetLifecareDataAnyUrl(string userId, string anyFilter);
    }
    /// <summary>
    /// All is its own bit (1), not the union of the other members, so a value holding Object |
    /// Authority (10) does not include All.
    /// </summary>
    [System.FlagsAttribute]
    public enum DeleteAttribute {
        All = 1,
        Object = 2,
        Containment = 4,
        Authority = 8,
        ObjectData = 16
    }
    [System.FlagsAttribute]
    public enum EnumAttribute {
        Owner = 1,
        Descendent = 2,
        Deep = 4,
        SysObject = 8,
        ShowSys = 16,
        HideObject = 32,
        // names used by callers (017), same value as Descendent
        Contained = Descendent
    }
    [System.FlagsAttribute]
    public enum OpenAttribute {
        Read = 1,
        Write = 2,
        Authority = 4,
        Cache = 8,
        Clear = 16,
        Exclusive = 32,
        // names used by callers (015-019, 031) for the open modes above: the read modes are Read,
        // the update modes are Write
        ReadOnly = Read,
        /// <summary>
        /// Because these aliases share values, a switch with cases for both Read and ReadOnly does
        /// not compile, and ToString on such a value may print either name.
        /// </summary>
        Retrieve = Read,
        TransactionReadOnly = Read,
        IgnoreFileNotFound = Read,
        Attach = Read,
        Update = Write,
        Edit = Write,
        UpdateDatabase = Write,
        Protect_Write = Write,
        /// <summary>
        /// Read | Write gives 3, the only combined member of this enum.
        /// </summary>
        ReadWriteCreate = Read | Write
    }
    /// <summary>
    /// The first five bits match WriteAttribute's Private through Global (1, 2, 4, 8, 16); the bits
    /// from Cache upward exist only for reads.
    /// </summary>
    [System.FlagsAttribute]
    public enum ReadAttribute {
        Private = 1,
        Workstation = 2,
        Role = 4,
        Public = 8,
        Global = 16,
        Cache = 32,
        Disk = 64,
        Cd = 128,
        Organization = 256,
        // names used by callers (017, 019) for the object's own (global) data, same value as Global
        Database = Global,
        Demanded = Global,
        GetStartupValues = Global,
        IgnoreEditRecord = Global
    }
    /// <summary>
    /// Not a flags enum: zero is success and failures are negative, so default(RpcResult) reads as
    /// Succeeded, the reverse of TssResult, where 0 is Failed.
    /// </summary>
    internal enum RpcResult {
        Succeeded = 0,
        Pending = 1,
        Exists = 2,
        Success = Succeeded, // the name NameService uses
        Failed = -1,
        FailedWithException = -2
    }
    /// <summary>
    /// Not a flags enum, so values are not meant to be combined, and All (0) is also
    /// default(SecurityObjectType). Its Global alias is 4, unrelated to ReadAttribute.Global and
    /// WriteAttribute.Global, which are 16.
    /// </summary>
    public enum SecurityObjectType {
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
        // names used by callers (017, 019): a host/machine is a Workstation object, the
        // configuration objects ("*.Konfiguration") are Service objects
        Host = Workstation,
        LocalMachine = Workstation,
        Product = Service,
        Gem = Service,
        Object = Service,
        AttachAttribute = Service,
        Global = Service
    }
    /// <summary>
    /// default(TransportType) is TransportAutodetect (0), while TransportUnknown lies below it at
    /// -1.
    /// </summary>
    public enum TransportType {
        TransportUnknown = -1,
        TransportAutodetect = 0,
        TransportSocket = 1,
        TransportPipe = 2
    }
    public enum TssResult {
        Failed = 0,
        Succeeded = 1,
        SucceededWithInfo = 2,
        SucceededWithEof = 3,
        BeginTransfer = 4,
        Verified = 5
    }
    [System.FlagsAttribute]
    public enum WriteAttribute {
        Private = 1,
        Workstation = 2,
        Role = 4,
        Public = 8,
        Global = 16,
        // names used by callers (017, 019) for the object's own (global) data, same value as Global
        Overwrite = Global,
        UpdateDatabase = Global,
        CreateRecord = Global,
        Replace_key_and_set_type_protect = Global
    }
}
