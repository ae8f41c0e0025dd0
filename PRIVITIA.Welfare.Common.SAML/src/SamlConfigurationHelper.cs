/*
 * Resolves a named federation profile for a domain in two steps: the domain's own configuration
 * must list the name as allowed, and the profile itself comes from a system-wide configuration.
 * That system-wide configuration is loaded once and cached under a lock until Reset clears it.
 * GetFederationProfile also fills in the profile's authentication-method list from a matching
 * authentication context profile, and it writes into the cached instance, so later callers see the
 * same changed object. The attribute helpers then use the profile's attribute mapping to pull
 * optional user details out of an assertion.
 */
namespace PRIVITIA.Welfare.Common.SAML
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Security;
	using System.Xml.Serialization;
	using PRIVITIA.Welfare.Common.Configuration;
	using PRIVITIA.Welfare.Common.SAML.Entities;
	using PRIVITIA.Welfare.Common.Web.Security;

	public static class SamlConfigurationHelper
	{
		/// <summary>
		/// Null means not yet loaded; it is read and written only inside the lock.
		/// </summary>
		private static FederationProfileConfiguration _federationProfileConfiguration = null;
		private static readonly object _federationProfileConfigurationLock = new object();

		public static void Reset()
		{
			lock (_federationProfileConfigurationLock)
			{
				// The next GetFederationProfileConfiguration call rereads configuration.
				_federationProfileConfiguration = null;
			}
		}

		public static FederationProfile GetFederationProfile(string domain, string federationProfileStr)
		{
			// The name match ignores case; SingleOrDefault throws if two allowed entries differ
			// only in case.
			var allowedFederationProfile = new ConfigurationSerializer2(ConfigurationManager.Instance, domain)
				.Deserialize<IDPConfiguration>("Common.Web.IDP").Federation.AllowedFederationProfileList
				.SingleOrDefault(a => a.Name.Equals(federationProfileStr, StringComparison.InvariantCultureIgnoreCase));

			if (allowedFederationProfile == null)
			{
				throw new SecurityException(
					"GetFederationProfile: FederationProfile " + federationProfileStr + " not allowed for domain " + domain);
			}

			// The allow check runs first, so a profile that exists but is not allowed for this
			// domain is rejected before the shared configuration is consulted.
			FederationProfileConfiguration configuration = GetFederationProfileConfiguration();

			FederationProfile federationProfile = configuration.FederationProfileList
				.SingleOrDefault(f => f.Name.Equals(federationProfileStr, StringComparison.InvariantCultureIgnoreCase));
			if (federationProfile == null)
			{
				throw new SecurityException(
					"GetFederationProfile: FederationProfile " + federationProfileStr + " does not exist");
			}

			// A blank name falls back to "Default", and this change stays on the cached profile.
			if (string.IsNullOrWhiteSpace(federationProfile.SamlIdpMetadataConfig.AuthenticationContextProfileName))
			{
				federationProfile.SamlIdpMetadataConfig.AuthenticationContextProfileName = "Default";
			}

			// Unlike the profile name, this lookup is case-sensitive; an unknown name leaves the
			// list null through the null-conditional, which triggers the exception below.
			federationProfile.SamlIdpMetadataConfig.SamlAuthenticationMethodList = configuration.AutheticationContextClassProfileList
				.SingleOrDefault(a => a.Name == federationProfile.SamlIdpMetadataConfig.AuthenticationContextProfileName)
				?.SamlAuthenticationMethodList;

			if (federationProfile.SamlIdpMetadataConfig.SamlAuthenticationMethodList == null)
			{
				throw new SecurityException("GetFederationProfile: FederationProfile " + federationProfileStr + " refers to AuthenticationContextClassProfile " +
				                            federationProfile.SamlIdpMetadataConfig.AuthenticationContextProfileName +
				                            ". Cannot find that is configuration");
			}

			return federationProfile;
		}

		public static FederationProfileConfiguration GetFederationProfileConfiguration()
		{
			lock (_federationProfileConfigurationLock)
			{
				if (_federationProfileConfiguration != null)
				{
					return _federationProfileConfiguration;
				}

				_federationProfileConfiguration = new ConfigurationSerializer2(ConfigurationManager.Instance,
						ConfigurationManager.SystemDomainId)
					.Deserialize<FederationProfileConfiguration>("Common.Web.IDP.Federation");

				return _federationProfileConfiguration;
			}
		}

		/// <summary>
		/// The metaDomain is passed to GetFederationProfile, so the allow check applies here too,
		/// and an unknown or disallowed profile throws SecurityException.
		/// </summary>
		public static Dictionary<string, string> GetAllOptionalAttributesForFederationProfile(IConfigurationReader2 configuration, string metaDomain, ISamlAssertion samlAssertion, string federationProfile)
		{
			SamlUserResponseAttributes samlUserResponseAttributes = GetFederationProfile(metaDomain, federationProfile).SamlUserResponseAttributes;
			return GetAttributesBasedOnSamlUserResponseAttributeConfig(samlUserResponseAttributes, samlAssertion);
		}

		/// <summary>
		/// Each mapping property holds the name of the assertion attribute to read. A key is added
		/// only when its mapping is set and the assertion yields a non-blank value. For example,
		/// with FirstName mapped to "givenName" and the assertion carrying "Ann", the result is
		/// {"FirstName": "Ann"}, and LastName is absent when unmapped or empty. The keys are fixed,
		/// so Add never meets a duplicate.
		/// </summary>
		private static Dictionary<string, string> GetAttributesBasedOnSamlUserResponseAttributeConfig(SamlUserResponseAttributes samlUserResponseAttributes, ISamlAssertion samlAssertion)
		{
			var attributesDict = new Dictionary<string, string>();

			if (!string.IsNullOrWhiteSpace(samlUserResponseAttributes.Actor)) 
			{ 
				var actor = GetAttribute(samlUserResponseAttributes.Actor, samlAssertion);
				if (!string.IsNullOrWhiteSpace(actor)) { attributesDict.Add("Actor", actor); }
			}

			if (!string.IsNullOrWhiteSpace(samlUserResponseAttributes.FirstName)) 
			{ 
				var firstName = GetAttribute(samlUserResponseAttributes.FirstName, samlAssertion);
				if (!string.IsNullOrWhiteSpace(firstName)) { attributesDict.Add("FirstName", firstName); }
			}

			if (!string.IsNullOrWhiteSpace(samlUserResponseAttributes.LastName)) 
			{ 
				var lastName = GetAttribute(samlUserResponseAttributes.LastName, samlAssertion);
				if (!string.IsNullOrWhiteSpace(lastName)) { attributesDict.Add("LastName", lastName); }
			}

			if (!string.IsNullOrWhiteSpace(samlUserResponseAttributes.IdSource)) 
			{ 
				var idSource = GetAttribute(samlUserResponseAttributes.IdSource, samlAssertion);
				if (!string.IsNullOrWhiteSpace(idSource)) { attributesDict.Add("IdSource", idSource); }
			}

			return attributesDict;
		}

		/// <summary>
		/// A missing attribute becomes an empty string, which the caller treats as absent; any
		/// other exception from GetUserInfo propagates.
		/// </summary>
		private static string GetAttribute(string attribute, ISamlAssertion samlAssertion)
		{
			try
			{
				return samlAssertion.GetUserInfo(attribute);
			}
			catch (SamlAttributeNotFoundException)
			{
				return string.Empty;
			}
		}
	}
}
