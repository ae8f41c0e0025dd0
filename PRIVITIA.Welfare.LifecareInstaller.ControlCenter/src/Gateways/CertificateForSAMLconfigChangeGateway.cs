/*
 * Lists the SAML federation profiles that concern this server and changes the certificate
 * thumbprint on chosen profiles. GetFederationProfilesForCurrentDomain reads all profiles from the
 * system domain and picks public or intranet matches by server role. For each match it collects
 * the domains that allow the profile and the runtime contexts where it is the default in the
 * requested meta domain. Matching is a substring test of each profile's assertion consumer service
 * URLs against a marker word and a configured base address. ChangeCertificateThumbprint edits the
 * same system-domain list in memory and serializes the whole list back under the same key.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.SAML;
using PRIVITIA.Welfare.Common.Web.Security;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    class CertificateForSAMLconfigChangeGateway : ICertificateForSAMLconfigChangeGateway
    {
        private readonly IInstallationParameters _installationParameters;

        public CertificateForSAMLconfigChangeGateway()
        {
            // These parameters are built with null arguments and are used here only to resolve the
            // server role.
            _installationParameters = new InstallationParametersMeta(null, null, null); 
        }

        public IEnumerable<CertificateForSAMLconfigChange> GetFederationProfilesForCurrentDomain(string metaDomainId)
        {
            var result = new List<CertificateForSAMLconfigChange>();
            
            var configurationSerializer = new ConfigurationSerializer2(ConfigurationManager.Instance, ConfigurationManager.SystemDomainId);
            var fedProfiles = configurationSerializer.Deserialize<FederationProfileConfiguration>("Common.Web.IDP.Federation");
            
            var serverRole = InstallationParametersUtil.GetServerRole(_installationParameters);
            // Roles are matched on their string form, so a role whose text contains both
            // "WebServer" and "IntranetServer" gets both lists, and a profile matching both can
            // appear twice in the result.
            if (serverRole.ToString().Contains("WebServer"))
                result.AddRange(GetMyPublicFederations(fedProfiles, metaDomainId));

            if (serverRole.ToString().Contains("IntranetServer"))
                result.AddRange(GetMyIntraFederations(fedProfiles, metaDomainId));

            return result;
        }

        // Sets the thumbprint on the named profiles and writes the profiles back where they were read from.
        public void ChangeCertificateThumbprint(IEnumerable<string> profileNames, string certificateThumbprint)
        {
            var configurationSerializer = new ConfigurationSerializer2(ConfigurationManager.Instance, ConfigurationManager.SystemDomainId);
            var fedProfiles = configurationSerializer.Deserialize<FederationProfileConfiguration>("Common.Web.IDP.Federation");
            // Names that match no profile are ignored, and matching uses the default
            // case-sensitive string equality.
            foreach (var profile in fedProfiles.FederationProfileList.Where(p => profileNames.Contains(p.Name)))
            {
                profile.SamlSpMetadataConfig.CertificateThumbprint = certificateThumbprint;
            }
            // The whole configuration is written back, so profiles that were not named are saved
            // again with the values just read.
            configurationSerializer.Serialize("Common.Web.IDP.Federation", fedProfiles);
        }

        /// <summary>
        /// Returns the labels of the contexts whose DefaultFederationProfile equals profileName,
        /// comma-joined in a fixed order. A profile that is default for the intranet and for public
        /// clients gives "Intranet,PublicClient"; one that is default nowhere gives an empty
        /// string.
        /// </summary>
        private static string GetDefaultProfileOnString(string metaDomainId, string profileName)
        {
            var configurationSerializer = new ConfigurationSerializer2(ConfigurationManager.Instance, metaDomainId);
            // Unlike the profile list, these defaults are read from the given meta domain, not the
            // system domain.
            var fedProfile = configurationSerializer.Deserialize<Federation>("Common.Web.IDP.Federation");

            List<string> result = new List<string>();
            // The null-conditional chains make a missing section count as no match for a non-null
            // profileName; with a null profileName, a missing section compares equal and its label
            // is added.
            if (fedProfile?.RuntimeContext?.Intranet?.DefaultFederationProfile == profileName)
            {
                result.Add("Intranet");
            }
            if (fedProfile?.RuntimeContext?.Public?.DefaultFederationProfile == profileName)
            {
                result.Add("Public");
            }
            if (fedProfile?.RuntimeContext?.Public?.RuntimeActor?.Professional?.DefaultFederationProfile == profileName)
            {
                result.Add("PublicProfessional");
            }
            if (fedProfile?.RuntimeContext?.Public?.RuntimeActor?.Client?.DefaultFederationProfile == profileName)
            {
                result.Add("PublicClient");
            }
            if (fedProfile?.RuntimeContext?.Public?.RuntimeActor?.Relative?.DefaultFederationProfile == profileName)
            {
                result.Add("PublicRelative");
            }
            if (fedProfile?.RuntimeContext?.Intranet?.RuntimeActor?.Professional?.DefaultFederationProfile == profileName)
            {
                result.Add("IntraProfessional");
            }
            if (fedProfile?.RuntimeContext?.Intranet?.RuntimeActor?.Client?.DefaultFederationProfile == profileName)
            {
                result.Add("IntraClient");
            }
            if (fedProfile?.RuntimeContext?.Intranet?.RuntimeActor?.Relative?.DefaultFederationProfile == profileName)
            {
                result.Add("IntraRelative");
            }

            return string.Join(",", result);
        }

        /// <summary>
        /// Collects every domain id whose allowed list contains profileName, in the dictionary's
        /// enumeration order: "A,C" when domains A and C allow the profile and B does not.
        /// </summary>
        private static string GetAllowedOnDomainsString(string profileName, Dictionary<string, List<string>> domainAllowedFederationProfiles)
        {
            List<string> result = new List<string>();

            foreach (var domainAllowedFederationProfile in domainAllowedFederationProfiles)
            {
                if (domainAllowedFederationProfile.Value.Contains(profileName))
                {
                    result.Add(domainAllowedFederationProfile.Key);
                }
            }

            return string.Join(",", result);
        }

        public IEnumerable<CertificateForSAMLconfigChange> GetMyPublicFederations(FederationProfileConfiguration federationProfileConfiguration, string metaDomainId)
        {
            // The configured web base address is a second match string beside the literal
            // "WebBase"; whether TryGetString succeeded is not checked.
            ConfigurationManager.GetReader(ConfigurationManager.SystemDomainId).TryGetString("Public.Address.WebBase", out string webBase);

            return GetMyFederationsWithAssertionConsumerServiceContaining(federationProfileConfiguration, metaDomainId, new List<string>() { "WebBase", webBase});
        }

        public IEnumerable<CertificateForSAMLconfigChange> GetMyIntraFederations(FederationProfileConfiguration federationProfileConfiguration, string metaDomainId)
        {
            // The intranet list pairs the literal "IntranetBase" with the configured intranet base
            // address, mirroring the public case.
            ConfigurationManager.GetReader(ConfigurationManager.SystemDomainId).TryGetString("Public.Address.IntranetBase", out string intranetBase);
            
            return GetMyFederationsWithAssertionConsumerServiceContaining(federationProfileConfiguration, metaDomainId, new List<string>() { "IntranetBase", intranetBase });
        }

        public IEnumerable<CertificateForSAMLconfigChange> GetMyFederationsWithAssertionConsumerServiceContaining(FederationProfileConfiguration federationProfileConfiguration, string metaDomainId, List<string> list)
        {
            var result = new List<CertificateForSAMLconfigChange>();
            
            // Maps each domain id to the names of the profiles it allows, and is rebuilt from
            // configuration on every call.
            Dictionary<string, List<string>> domainAllowedFederationProfiles = new Dictionary<string, List<string>>();
            var domains = ConfigurationManager.ListDomains();
            foreach (var domain in domains)
            {
                var configurationSerializer1 = new ConfigurationSerializer2(ConfigurationManager.Instance, domain.DomainId);
                var fedProfile = configurationSerializer1.Deserialize<Federation>("Common.Web.IDP.Federation");
                // Every listed domain must deserialize to a Federation with a non-null
                // AllowedFederationProfileList, otherwise this line throws.
                domainAllowedFederationProfiles[domain.DomainId] = fedProfile.AllowedFederationProfileList.Select(a => a.Name).ToList();
            }

            foreach (var profile in federationProfileConfiguration.FederationProfileList)
            {
                // A profile matches when any of its assertion consumer service URLs contains any
                // entry of list as a substring.
                if (list.Any(p => profile.SamlSpMetadataConfig.AssertionConsumerServiceList.Any(x => x.AssertionConsumerServiceUrl.Contains(p))))
                {
                    // metaDomainId must be one of the listed domain ids, because the dictionary
                    // indexer throws KeyNotFoundException for an unknown key; profiles not allowed
                    // in that domain are skipped.
                    if (domainAllowedFederationProfiles[metaDomainId].Contains(profile.Name))
                    {
                        var allowedOnDomains = GetAllowedOnDomainsString(profile.Name, domainAllowedFederationProfiles);
                        // This deserializes the meta domain's configuration again for every
                        // matching profile.
                        var defaultProfileOnString = GetDefaultProfileOnString(metaDomainId, profile.Name);
                        result.Add(new CertificateForSAMLconfigChange()
                        {
                            Name = profile.Name,
                            CertificateThumbprint = profile.SamlSpMetadataConfig.CertificateThumbprint,
                            AllowedOnDomains = allowedOnDomains,
                            DefaultProfile = defaultProfileOnString,
                        });
                    }
                }
            }

            return result;
        }
    }
}
