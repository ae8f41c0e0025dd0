/*
 * Holds the key names under which user, session and request values are stored and looked up, so
 * writers and readers agree on the exact strings.
 */
namespace PRIVITIA.Welfare.Common.Security
{
	public class SecurityDefinitions
	{
		public const string IdpMethod                   = "IdpMethod";
		public const string UserId                      = "UserId";
		public const string Password                    = "Password";
		public const string PersonId                    = "PersonId";
		public const string Actor                       = "Actor";
		public const string FirstName                   = "FirstName";
		public const string LastName                    = "LastName";
		public const string Domain                      = "Domain";
		public const string NetTypeID                   = "NetTypeID";
		public const string MethodTypeID                = "MethodTypeID";
		public const string UserHostAddress             = "UserHostAddress";
		
		/// <summary>
		/// These keys, each prefixed Ciceron, form a separate group from the user and request keys
		/// above.
		/// </summary>
		public const string CiceronNameServer           = "CiceronNameServer";
		public const string CiceronSecurityServer       = "CiceronSecurityServer";
		public const string CiceronSecurityDomain       = "CiceronSecurityDomain";
		public const string CiceronSecurityRole         = "CiceronSecurityRole";
	}
}
