/*
 * Holds where an identity provider's metadata lives and which charset it uses, plus the
 * authentication methods resolved for the profile. Instances come from the federation profile
 * lookup rather than being built here, and equality considers only the URI and the charset.
 */
using System.Xml.Serialization;
using PRIVITIA.Welfare.Common.DataEncoding;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.SAML
{
	using System.Collections.Generic;

	public class SamlIdpMetadataConfig
	{
		public SamlIdpMetadataConfig()
		{
			IdpCharset = "utf-8";
		}

		public string AuthenticationContextProfileName { get; set; }

		public string IdpMetadataUri { get; set; }

		public string IdpCharset { get; set; }

		/// <summary>
		/// This list is not read from configuration; GetFederationProfile fills it from the
		/// matching authentication context profile.
		/// </summary>
		[XmlIgnore]
		public List<SamlAuthenticationMethod> SamlAuthenticationMethodList { get; set; }

		public static SamlIdpMetadataConfig Create(string domainId, string federationProfile)
		{
			return Create(domainId, federationProfile, null);
		}

		/// <summary>
		/// The returned object is the one held on the cached federation profile, so edits to it are
		/// seen by later callers. It throws SecurityException when the profile is not allowed for
		/// the domain, does not exist, or names an unknown authentication context profile.
		/// </summary>
		public static SamlIdpMetadataConfig Create(string domainId, string federationProfile, IConfigurationManager configurationManager, RuntimeContext runtimeContext = null)
		{
			ConfigurationSerializer2 configurationSerializer = new ConfigurationSerializer2(ConfigurationManager.Instance, domainId);
			configurationManager = configurationManager ?? ConfigurationManager.Instance;
			configurationManager.GetReader(domainId);

			return SamlConfigurationHelper.GetFederationProfile(domainId, federationProfile).SamlIdpMetadataConfig;
		}

		/// <summary>
		/// A value from the argument replaces this instance's value only when it is non-empty.
		/// </summary>
		private void Overload(SamlIdpMetadataConfig samlSpecialConfig)
		{
			IdpMetadataUri = string.IsNullOrEmpty(samlSpecialConfig.IdpMetadataUri)
				? IdpMetadataUri
				: samlSpecialConfig.IdpMetadataUri;
			IdpCharset = string.IsNullOrEmpty(samlSpecialConfig.IdpCharset)
				? IdpCharset
				: samlSpecialConfig.IdpCharset;
		}

		/// <summary>
		/// AuthenticationContextProfileName and the method list are ignored, so two configs that
		/// differ only there compare equal, and GetHashCode uses the same two fields to stay
		/// consistent.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is SamlIdpMetadataConfig one))
			{
				return false;
			}

			return IdpMetadataUri == one.IdpMetadataUri
			       && IdpCharset == one.IdpCharset;
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.GetHashCode(new List<object>
			{
				IdpMetadataUri,
				IdpCharset
			});
		}
	}
}
