/*
 * Adds a ToClaims extension that turns a token into an array of claims by passing it and the
 * issuer name to ClaimsFactory, and CreateArtifact/ResolveArtifact on identity keys and artifacts.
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

		/// <summary>Creates an artifact of the identity key at the identity provider that issued it.</summary>
		public static string CreateArtifact(this string identityKey)
		{
			return ArtifactClient.CreateArtifact(identityKey);
		}

		/// <summary>Resolves the artifact to its token at the identity provider that issued it.</summary>
		public static Token ResolveArtifact(this string artifact)
		{
			return ArtifactClient.ResolveArtifact(artifact);
		}
	}
}
