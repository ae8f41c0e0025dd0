/*
 * Constant role names, each prefixed Role_. Client, Professional, Relative and Operational share a
 * suffix with the actor names, but the strings never compare equal.
 */
namespace PRIVITIA.Welfare.Common.Security
{
	public class SecurityRoles
	{
		public const string Anonymous         = "Role_Anonymous";
		public const string System            = "Role_System";
		public const string SystemAdministrator = "Role_SystemAdministrator";
		public const string DomainAdministrator = "Role_DomainAdministrator";
		public const string UnitAdministrator = "Role_UnitAdministrator";
		public const string Client            = "Role_Client";
		public const string Professional      = "Role_Professional";
		public const string Relative          = "Role_Relative";
		public const string Operational       = "Role_Operational";
	}
}
