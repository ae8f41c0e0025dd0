/*
 * Holds the audit category names, the names of audit detail keys, and the audit outcome enum with
 * its alias names. Because the strings are const, the compiler copies them into each calling
 * assembly, so changing one means rebuilding those assemblies too.
 */
using System;

namespace PRIVITIA.Welfare.Common.Log
{
    public static class AuditCategory
    {
        public const string Configuration = "Configuration";
        public const string Deploy = "Deploy";
        public const string Iam = "IAM";
        public const string Log = "Log";
    }

    public static class AuditDefinitions
    {
        public const string Agent = "Agent";
        public const string Build = "Build";
        public const string Customer = "Customer";
        public const string Description = "Description";
        public const string FeatureId = "FeatureId";
        public const string FeatureState = "FeatureState";
        public const string Host = "Host";
        public const string IdentityKey = "IdentityKey";
        public const string Mak = "Mak";
        public const string MetaDomainId = "MetaDomainId";
        public const string Name = "Name";
        public const string Object = "Object";
        public const string Output = "Output";
        public const string Package = "Package";
        public const string Server = "Server";
        public const string Token = "Token";
        public const string TokenClientId = "TokenClientId";
        public const string TokenExpires = "TokenExpires";
        public const string TokenScope = "TokenScope";
        public const string TssDomainId = "TssDomainId";
        public const string User = "User";
        public const string UserHostAddress = "UserHostAddress";
    }

    /// <summary>
    /// NotApplicable is 0, Failed 1 and Success 2. Each alias shares its target's number, so
    /// AuditStatus.Error == AuditStatus.Failed is true, and Enum.ToString may print either name.
    /// </summary>
    public enum AuditStatus
	{
		NotApplicable,
		Failed,
		Success,
		// Other names callers use for the same values.
		Failure = Failed,
		Error = Failed,
		Ok = Success
	}
}
