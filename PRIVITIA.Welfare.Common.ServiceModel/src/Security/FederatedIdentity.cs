/*
 * An identity that always reports itself as authenticated, with the authentication type
 * "Federation" and the name given when it is built.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	#region Using Directives

	using System.Security.Principal;

	#endregion

	class FederatedIdentity : IIdentity
	{
		public string AuthenticationType
		{
			get { return "Federation"; }
		}

		public bool IsAuthenticated
		{
			get { return true; }
		}

		public string Name { get; private set; }

		public FederatedIdentity(string name)
		{
			Name = name;
		}
	}
}
