/*
 * Holds the key names for SAML feature switches as shared constants, so every caller checks the
 * same string.
 */
namespace PRIVITIA.Welfare.Common.SAML
{
	public class SamlFeatureConstants
	{
		public const string SamlEnableIdAndRelayStateMatching = "SAML_EnableIdAndRelayStateMatching";
		public const string SamlRealyStateMemoryCache = "SAML_RelayStateMemoryCache";
		public const string SamlDisableDateConditions = "SAML_DisableDateConditions";
		public const string SamlExludeKeyInfoInTickets = "SAML_ExludeKeyInfoInTickets";
	}
}
