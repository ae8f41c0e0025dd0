/*
 * A principal over a given identity and role list. IsInRole does an exact, case-sensitive match
 * against the roles. The one-argument constructor supplies no roles, so every role check then
 * returns false.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	#region Using Directives

	using System.Collections.Generic;
	using System.Linq;
	using System.Security.Principal;

	#endregion

	class FederatedPrincipal : IPrincipal
	{
		public IIdentity Identity { get; private set; }

		public IEnumerable<string> Roles { get; private set; }

		public bool IsInRole(string role)
		{
			return Roles.Contains(role);
		}

		public FederatedPrincipal(IIdentity identity) : this(identity, Enumerable.Empty<string>())
		{
		}

		public FederatedPrincipal(IIdentity identity, IEnumerable<string> roles)
		{
			Identity = identity;
			Roles = roles;
		}
	}
}
