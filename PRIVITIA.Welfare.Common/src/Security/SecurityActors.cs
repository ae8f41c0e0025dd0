/*
 * Constant actor names, each prefixed Actor_, naming the kind of party a user acts as.
 */
namespace PRIVITIA.Welfare.Common.Security
{
	public class SecurityActors
	{
		public const string Client            = "Actor_Client";
		public const string Professional      = "Actor_Professional";
		public const string Relative          = "Actor_Relative";
		public const string Operational       = "Actor_Operational";
		public const string Anonymous         = "Actor_Anonymous";
	}
}
