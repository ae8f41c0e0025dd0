/*
 * Lists and changes SAML certificate thumbprints through the gateway that GatewayFactory builds,
 * against an in-process meta-service server seeded from the Meta XML. A second domain is created
 * whose id differs from its name. The listing for that id must give the one allowed profile. After
 * the thumbprint changes on that profile, the federation configuration is read back to check that
 * only that profile changed and that its other values survived.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using MetaService;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using PRIVITIA.Welfare.Common.SAML;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Tests
{
    /// <summary>
    /// The list and the save of the SAML certificate page (its view model needs WPF): the gateway the page calls,
    /// against the meta-service stand-in (stubs/MetaService) that MetaServiceUri points at, with a second domain
    /// whose name is not its id (as 015 creates them).
    /// </summary>
    [TestClass]
    public class CertificateForSAMLconfigChangeGatewayTest
    {
        /// <summary>
        /// Two federation profiles with thumbprints OLD1 and OLD2, of which only Public is in
        /// AllowedFederationProfileList. Public also has an assertion consumer service URL that the
        /// change must keep.
        /// </summary>
        const string Meta = @"<Meta><LifecareInstaller><Configuration><General><ServerRole>WebServer</ServerRole></General></Configuration></LifecareInstaller>
<Common><Services><MetaService><ApiVersion ValueType=""Int"">4</ApiVersion></MetaService></Services><Web><IDP><Federation><AllowedFederationProfileList><AllowedFederationProfile><Name>Public</Name></AllowedFederationProfile></AllowedFederationProfileList><ProfileList>
  <FederationProfile><Name>Public</Name><SAMLSPMetadataConfig><CertificateThumbprint>OLD1</CertificateThumbprint>
    <AssertionConsumerServiceList><AssertionConsumerService><AssertionConsumerServiceUrl>https://WebBase/acs</AssertionConsumerServiceUrl></AssertionConsumerService></AssertionConsumerServiceList>
  </SAMLSPMetadataConfig></FederationProfile>
  <FederationProfile><Name>Intranet</Name><SAMLSPMetadataConfig><CertificateThumbprint>OLD2</CertificateThumbprint></SAMLSPMetadataConfig></FederationProfile>
</ProfileList></Federation></IDP></Web></Common></Meta>";

        [TestMethod]
        public void TheDomainsProfilesAreListed_AndTheThumbprintIsSetOnTheNamedProfilesOnly_KeepingTheirOtherValues()
        {
            string seed = Path.GetTempFileName();
            // A free port is found by binding to port 0 and released at once for the server.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            try
            {
                File.WriteAllText(seed, Meta);
                MetaStore store = new MetaStore();
                store.LoadMetaXml(seed);
                // Id "Kommun2" and name "Kommun 2" differ by a space, so a lookup by name where
                // the id is meant would miss.
                store.CreateDomain(new CreateDomainRequest { DomainId = "Kommun2", DomainName = "Kommun 2", DefaultCulture = "sv-SE" });
                using (MetaServiceServer server = new MetaServiceServer(port, store))
                {
                    ConfigurationManager.MetaServiceLocal = null;
                    // From here on, configuration reads go to the server just started.
                    ConfigurationManager.MetaServiceUri = server.MetaServiceUri;

                    var gateway = new GatewayFactory().GetThumbprintForSAMLConfigGateway();
                    // Intranet is not in the allowed list, so exactly one profile comes back;
                    // AllowedOnDomains carries the domain id.
                    var listed = gateway.GetFederationProfilesForCurrentDomain("Kommun2").Single();
                    Assert.AreEqual("Public OLD1 Kommun2", listed.Name + " " + listed.CertificateThumbprint + " " + listed.AllowedOnDomains);

                    // Only the listed name is passed, so Intranet must stay untouched.
                    gateway.ChangeCertificateThumbprint(new[] { listed.Name }, "NEW");

                    // The profiles are read back through configuration rather than the gateway, so
                    // the check sees what was stored.
                    var profiles = new ConfigurationSerializer2(ConfigurationManager.Instance, ConfigurationManager.SystemDomainId)
                        .Deserialize<FederationProfileConfiguration>("Common.Web.IDP.Federation").FederationProfileList;
                    // The order is kept, and OLD2 is still on Intranet, which shows that only the
                    // named profile changed.
                    CollectionAssert.AreEqual(new[] { "Public NEW", "Intranet OLD2" }, profiles.Select(p => p.Name + " " + p.SamlSpMetadataConfig.CertificateThumbprint).ToArray());
                    // The change must not drop Public's nested assertion consumer service list.
                    Assert.AreEqual("https://WebBase/acs", profiles[0].SamlSpMetadataConfig.AssertionConsumerServiceList.Single().AssertionConsumerServiceUrl);
                }
            }
            finally
            {
                File.Delete(seed);
            }
        }
    }
}
