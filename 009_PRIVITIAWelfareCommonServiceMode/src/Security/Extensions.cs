/*
 * Adds a ToClaims extension that turns a token into an array of claims by passing it and the
 * issuer name to ClaimsFactory.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	#region Using Directives

	using System.Security.Claims;
	using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;
	using System.Xml.Linq;

	#endregion
	public static class Extensions
	{
		public static Claim[] ToClaims(this Token token, string _issuer)
		{
			ClaimsFactory claimsFactory = new ClaimsFactory(token, _issuer);
			return claimsFactory.TokenClaims;
		}
	}
}
