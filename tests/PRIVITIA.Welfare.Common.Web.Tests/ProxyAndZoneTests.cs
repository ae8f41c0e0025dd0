/*
 * One site, shared by all tests of the class, runs HttpProxyModule before ZoneAuthorizationModule,
 * with EchoHandler as the page. Each test first rewrites proxy.xml to trust an address segment,
 * then sends requests with forwarded headers for person, actor, method and network. The echoed
 * PersonId shows whether the proxy module signed the request in, and the zone page's text shows a
 * refusal. Because the site and the file are shared, each test sets its own segment before its
 * requests.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    /// <summary>
    /// HttpProxyModule signs requests in from the headers of a trusted reverse proxy;
    /// ZoneAuthorizationModule then checks the URL against the zones of the user's actor
    /// </summary>
    [TestClass]
    public class ProxyAndZoneTests
    {
        // Actor_Professional: /open/ needs level1 (2), /secure/ needs level3 (4)
        const string Meta = @"<Web><IDP><HttpModules><ZoneAuthorizationModuleConfiguration><Actor_Professional>
  <Activated>true</Activated>
  <Page>&lt;p&gt;&lt;%TEXT%&gt;&lt;/p&gt;</Page><PageText>Outside your zone</PageText><PageLink>/</PageLink>
  <ZoneList>
    <Zone><Uri>http://127.0.0.1:{port}/open/*</Uri><SecurityLevel>level1</SecurityLevel></Zone>
    <Zone><Uri>http://127.0.0.1:{port}/secure/*</Uri><SecurityLevel>level3</SecurityLevel></Zone>
  </ZoneList>
</Actor_Professional></ZoneAuthorizationModuleConfiguration></HttpModules></IDP></Web>";

        /// <summary>
        /// WriteFile fills in {port} and {folder}, TrustSegment fills in {segment}; PrivatePort is
        /// the site's own port, and each HttpHeader child names the request header that carries
        /// that value.
        /// </summary>
        const string Proxy = @"<HttpProxyModuleConfiguration>
  <PublicPort>0</PublicPort><PrivatePort>{port}</PrivatePort>
  <PrivateTrustList><Trust><IP>{segment}</IP><Customer>*</Customer>
    <HttpHeader><PersonID>X-PersonId</PersonID><Actor>X-Actor</Actor><Method>X-Method</Method><Network>X-Network</Network></HttpHeader>
  </Trust></PrivateTrustList>
</HttpProxyModuleConfiguration>";

        static AspNetSite s_site;

        [ClassInitialize]
        public static void Start(TestContext context)
        {
            s_site = new AspNetSite(WebConfigs.Create(
                "<add key=\"HttpProxyModuleConfig\" value=\"{folder}/proxy.xml\"/>",
                "PRIVITIA.Welfare.Common.Web.Security.HttpProxyModule",
                "PRIVITIA.Welfare.Common.Web.Security.ZoneAuthorizationModule"), Meta);
        }

        [ClassCleanup]
        public static void Stop()
        {
            s_site?.Dispose();
        }

        /// <summary>
        /// The proxy module reads its configuration on each request, so each test sets the trusted segment
        /// </summary>
        static void TrustSegment(string segment)
        {
            s_site.WriteFile("proxy.xml", Proxy.Replace("{segment}", segment));
        }

        static Dictionary<string, string> ProxyHeaders(int method, int network)
        {
            // The person number is fixed so the tests can look for "PersonId=197001011234" in the
            // echo; method and network vary the level, e.g. 1 and 1 add up to level 2 in the tests
            // below.
            return new Dictionary<string, string>
            {
                { "X-PersonId", "197001011234" }, { "X-Actor", "1" },
                { "X-Method", method.ToString() }, { "X-Network", network.ToString() }
            };
        }

        [TestMethod]
        public void ProxyModuleTrustsForwardedHeadersFromTheConfiguredSegment()
        {
            TrustSegment("127.0.0.0/8");

            var response = s_site.Get("/open/page.echo", ProxyHeaders(1, 1));

            Assert.AreEqual(200, response.Item1, response.Item3);
            StringAssert.Contains(response.Item3, "PersonId=197001011234\n");
        }

        [TestMethod]
        public void ProxyModuleRefusesForwardedHeadersFromOtherAddresses()
        {
            TrustSegment("10.0.0.0/8,192.168.0.0/16");

            var response = s_site.Get("/open/page.echo", ProxyHeaders(1, 1));

            // The site runs with customErrors Off, so the refusal's message, naming the untrusted
            // address, reaches the body of the 500 response.
            Assert.AreEqual(500, response.Item1);
            StringAssert.Contains(response.Item3, "127.0.0.1 not trusted");
            Assert.IsFalse(response.Item3.Contains("PersonId=197001011234"));
        }

        [TestMethod]
        public void ZoneModuleRefusesAUrlNoZoneAllowsAtTheRequestsClassification()
        {
            // A single address without a prefix length is also accepted as the trusted segment.
            TrustSegment("127.0.0.1");

            // method 1 + network 1 = level 2: below what /secure/ needs
            var response = s_site.Get("/secure/page.echo", ProxyHeaders(1, 1));

            // The Page template's <%TEXT%> is replaced by PageText, giving this paragraph in place
            // of the echo.
            StringAssert.Contains(response.Item3, "<p>Outside your zone</p>");
            Assert.IsFalse(response.Item3.Contains("PersonId="));
        }

        [TestMethod]
        public void ZoneModuleLetsAnAllowedUrlThrough()
        {
            TrustSegment("127.0.0.1");

            StringAssert.Contains(s_site.Get("/open/page.echo", ProxyHeaders(1, 1)).Item3, "PersonId=197001011234\n");
            // method 2 + network 2 = level 4 reaches /secure/
            StringAssert.Contains(s_site.Get("/secure/page.echo", ProxyHeaders(2, 2)).Item3, "PersonId=197001011234\n");
            // a URL in no zone is refused at any level
            StringAssert.Contains(s_site.Get("/other/page.echo", ProxyHeaders(2, 2)).Item3, "Outside your zone");
        }
    }
}
