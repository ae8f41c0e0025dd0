/*
 * A principal that wraps a token. Its nested identity reads the name from the token's PersonId
 * property and the authentication type from MethodTypeID. The identity always reports itself as
 * authenticated, and IsInRole scans the token's roles.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	#region Using Directives

	using System.Security.Principal;
	using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

	#endregion

	/// <summary>
	/// Implements principal with embedded token.
	/// </summary>
	public class Principal : IPrincipal
	{
		#region Fields

		private Identity_t m_identity;

		#endregion

		#region Properties

		public Token Token
		{
			get { return m_identity.Token; }
		}

		#endregion Properties

		#region Construction

		public Principal(ServiceModel.V1.DataContracts.Token token)
		{
			m_identity = new Identity_t(token);
		}

		#endregion Construction

		public IIdentity Identity
		{
			get { return m_identity; }
		}

		/// <summary>
		/// Uses an ordinal, case-sensitive comparison; a token with no roles gives false, and a
		/// null role list throws.
		/// </summary>
		public bool IsInRole(string roleParam)
		{
			foreach (string role in Token.Roles)
			{
				if (roleParam == role)
				{
					return true;
				}
			}
			return false;
		}

		#region Nested Types

		/// <summary>
		/// Holds the same token that the principal exposes, so both see any change made to it.
		/// </summary>
		private class Identity_t : IIdentity
		{
			private Token m_token;

			public Identity_t(Token token)
			{
				m_token = token;
			}

			public Token Token
			{
				get { return m_token; }
			}

			#region IIdentity Members

			public string AuthenticationType
			{
				get { return m_token.Properties.Get("MethodTypeID"); }
			}

			public bool IsAuthenticated
			{
				get { return true; }
			}

			public string Name
			{
				get { return m_token.Properties.Get("PersonId"); }
			}

			#endregion IIdentity Members
		}

		#endregion Nested Types
	}
}
