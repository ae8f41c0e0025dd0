/*
 * Declares the client-side contract of the security service and the codes tied to it. A caller
 * connects either with the local user or with a user name and password, and can switch role
 * through ActivateRole. It creates, opens, deletes or checks security objects by id and type,
 * receiving ISecurityObject instances to work with. The same interface covers password checks and
 * changes, user and person id lookup, tokens, identities and artifacts, server maintenance and log
 * access. TssCommand holds the command codes as strings and TssStatus the status values.
 */
namespace PRIVITIA.Welfare.Common.TSS {
    public interface ISecurityService: System.IDisposable {
        string User { get; }
        string Password { get; }
        string Domain { get; }
        string Host { get; }
        string RealServer { get; }
        /// <summary>
        /// Role is typed as an ISecurityObject rather than a name, so it carries its own Read,
        /// Write and link operations.
        /// </summary>
        PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject Role { get; }
        PRIVITIA.Welfare.Common.TSS.Entities.SecurityId SecurityId { get; }
        PRIVITIA.Welfare.Common.TSS.Entities.Status Status { get; }
        string GetProperty(string key);
        void SetProperty(string key, string value);
        void ConnectWithLocalUser();
        void Connect(string user, string password);
        void Close();
        void ActivateRole(string role);
        void CompressServer();
        void LockServer();
        void UnlockServer();
        bool VerifyPassword(string password);
        bool SetPassword(string oldPassword, string newPassword);
        /// <summary>
        /// The attribute makes every call to LookupUserid compile with a warning carrying this
        /// text. It has the same parameters and return type as LookupUserId below, so a call can be
        /// moved over by changing only the casing of the name.
        /// </summary>
        [System.Obsolete("Please use LookupUserId instead.")]
        string LookupUserid(string idType, string id);
        string LookupUserId(string idType, string id);
        PRIVITIA.Welfare.Common.TSS.Entities.IdAndType LookupPersonId(string userId);
        /// <summary>
        /// CreateToken and CreateIdentity both take a string dictionary of extra properties, and
        /// CreateArtifact and RemoveIdentity are addressed by an identityKey string.
        /// </summary>
        string CreateToken(string metaDomainId, string clientId, string scope, System.TimeSpan lifetime, System.Collections.Generic.IDictionary<string,string> properties);
        string CreateIdentity(string userId, System.Collections.Generic.IDictionary<string,string> properties);
        string CreateArtifact(string identityKey);
        void RemoveIdentity(string identityKey);
        PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject CreateObject(string id, PRIVITIA.Welfare.Common.TSS.Entities.SecurityObjectType type);
        /// <summary>
        /// OpenObject takes OpenAttribute flags, which combine, e.g. Read | Authority gives 5;
        /// DeleteObject takes DeleteAttribute flags in the same way.
        /// </summary>
        PRIVITIA.Welfare.Common.TSS.Entities.ISecurityObject OpenObject(string id, PRIVITIA.Welfare.Common.TSS.Entities.SecurityObjectType type, PRIVITIA.Welfare.Common.TSS.Entities.OpenAttribute attribute);
        bool DeleteObject(string id, PRIVITIA.Welfare.Common.TSS.Entities.SecurityObjectType type, PRIVITIA.Welfare.Common.TSS.Entities.DeleteAttribute attribute);
        bool IsObject(string id, PRIVITIA.Welfare.Common.TSS.Entities.SecurityObjectType type);
        /// <summary>
        /// logTime is passed as a string, not a DateTime, and WriteLog's type as a plain int.
        /// </summary>
        System.Collections.Generic.IEnumerable<PRIVITIA.Welfare.Common.TSS.Entities.LogItem> GetLogItems(string logTime);
        void WriteLog(string text, int type);
        void DeleteLog(string log);
    }
    /// <summary>
    /// Command codes are decimal strings rather than an enum, running from "1" to "50" with no gaps
    /// and no repeats. Giving two names the same string would make those commands indistinguishable
    /// wherever the codes are compared.
    /// </summary>
    internal static class TssCommand {
        public const string Connect = "1";
        public const string Disconnect = "2";
        public const string OpenObject = "3";
        public const string CloseObject = "4";
        public const string ReadObjectData = "5";
        public const string WriteObjectData = "6";
        public const string EnumObjectData = "7";
        public const string GetStatus = "8";
        public const string WriteLog = "9";
        public const string DeleteObject = "10";
        public const string GetObjectInfo = "11";
        public const string AddContainment = "12";
        public const string AddAuthority = "13";
        public const string RemoveContainment = "14";
        public const string RemoveAuthority = "15";
        public const string EnumContainment = "16";
        public const string EnumAuthority = "17";
        public const string DeleteLog = "18";
        public const string EnumLog = "19";
        public const string CreateObject = "20";
        public const string ActivateRole = "21";
        public const string ReadBinaryData = "22";
        public const string WriteBinaryData = "23";
        public const string EnumBinaryData = "24";
        public const string LockServer = "25";
        public const string CompressServer = "26";
        public const string ConnectSid = "27";
        public const string InitializeSsp = "28";
        public const string ConnectSsp = "29";
        public const string FinalizeSsp = "30";
        public const string BackupServer = "31";
        public const string VerifyPassword = "32";
        public const string SetPassword = "33";
        public const string LookupUserId = "34";
        public const string CreateToken = "35";
        public const string LookupPersonId = "36";
        public const string CreateIdentity = "37";
        public const string CreateArtifact = "38";
        public const string RemoveIdentity = "39";
        public const string ConnectSupport = "40";
        public const string WriteAuditLog = "41";
        public const string GetLifecareData = "42";
        public const string GetLifecareDataForRole = "43";
        public const string GetLifecareDataAnyUrl = "44";
        public const string GetEdlevoDataRolesWithGroups = "45";
        public const string EnumAuthority2 = "46";
        public const string GetEdlevoDataRolesWithGroupsFromUrls = "47";
        public const string GetEdlevoDataRoles = "48";
        public const string GetEdlevoDataRolesFromUrls = "49";
        public const string EnumContainment2 = "50";
    }
    /// <summary>
    /// Values are explicit, so reordering members leaves them unchanged. Default (0) is what an
    /// unset TssStatus holds, distinct from Ok (1). No member has the value 77, so a cast status of
    /// 77 is still a valid TssStatus but has no name, and ToString returns "77".
    /// </summary>
    public enum TssStatus {
        Default = 0,
        Ok = 1,
        ObjectNotExist = 2,
        AddContainmentFailure = 3,
        NoAuthority = 4,
        RemoveContainmentFailure = 5,
        InvalidType = 6,
        CharInvalidObjectid = 7,
        ObjectDisabled = 8,
        ObjectInvalidTime = 9,
        ObjectDeleteFailure = 10,
        ObjectCreateFailure = 11,
        ObjectCloseFailure = 12,
        LogDeleteFailure = 13,
        NoAuthorityCreate = 14,
        NoAuthorityReadlog = 15,
        NoAuthorityDeletelog = 16,
        AddAuthorityFailure = 17,
        RemoveAuthorityFailure = 18,
        LogonNoOldPsw = 19,
        LogonBadAttempts = 20,
        LogonNoValidPeriod = 21,
        LogonInvalidPassword = 22,
        LogonOkInfo = 23,
        LogonPasswordMustChange = 24,
        NewPasswordMinLengthNotValid = 25,
        NewPasswordMaxLengthNotValid = 26,
        NewPasswordMinAlphaNotValid = 27,
        NewPasswordMinNumNotValid = 28,
        NewPasswordMinDiffCharNotValid = 29,
        NewPasswordSequenceNotValid = 30,
        NewPasswordForbiddenNotValid = 31,
        NewPasswordHistoryNotValid = 32,
        ActivateRoleFailure = 33,
        NotValidWorkstation = 34,
        NotValidUser = 35,
        NotValidRole = 36,
        OpenRead = 37,
        OpenWrite = 38,
        OpenAuthority = 39,
        System = 40,
        AddContainmentCycle = 41,
        ServerLockFailure = 42,
        ServerCompressFailure = 43,
        NotValidLicensekey = 44,
        MaxConnections = 45,
        ObjectLocked = 46,
        FailedOpenExclusive = 47,
        ConnectFailureServerExclusive = 48,
        HandledException = 49,
        InvalidDomain = 50,
        RequireAuthentication = 51,
        NoAuthenticationRequired = 52,
        WriteError = 53,
        TooManyObjects = 54,
        NoSingleSignOn = 55,
        SspDisabled = 56,
        SspiError = 57,
        AuthenticatorError = 58,
        ObjectNotExternal = 59,
        ExternalRoleInvalidOp = 60,
        NotMemberOfExternalRole = 61,
        NotValidPrincipal = 62,
        NotOpenExclusive = 63,
        DatabaseBackupFailed = 64,
        ConnectFailedLockedServer = 65,
        ConnectFailedAlreadyConnected = 66,
        ConnectFailedInvalidSid = 67,
        ServiceFailedNoPrincipal = 68,
        TableNotOpened = 69,
        NotEnoughFreeDisk = 70,
        SignInvalidPassword = 71,
        IdpNotInstalled = 72,
        SithsNotInstalled = 73,
        SsoNotInstalled = 74,
        TokenNotInstalled = 75,
        CreateTokenFailed = 76,
        CreateTokenIdMissing = 78,
        CreateTokenReadUserFailed = 79,
        CreateTssIdNotFound = 80,
        CreateTokenValidateUserFailed = 81,
        LogonDomainMismatch = 82,
        LogonInvalidMethod = 83,
        LookupUserIdFailed = 84,
        NewPasswordSuccess = 85,
        DomainUpgradeFailure = 86,
        UnknownError = 87,
        NoNetworkUserFound = 88,
        NoTssuserMappedToNetworkuser = 89
    }
}
