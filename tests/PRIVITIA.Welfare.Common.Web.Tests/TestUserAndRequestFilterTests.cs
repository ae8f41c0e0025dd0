/*
 * One shared site runs TestUserModule, which signs each request in as the person and actor from
 * appSettings, and RequestFiltersModule, which redirects user agents on the blocked list in Meta.
 * The echo page shows the signed-in values, and the User-Agent sent with each request decides
 * whether the filter redirects.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    /// <summary>
    /// TestUserModule and RequestFiltersModule in one ASP.NET site, driven by real requests
    /// </summary>
    [TestClass]
    public class TestUserAndRequestFilterTests
    {
        /// <summary>
        /// IE 10.0.0 and Opera 12.0.0 are listed; the tests expect IE 9 redirected and IE 11 let
        /// through, so a listed version blocks its family at or below that version.
        /// </summary>
        const string Meta = @"<Web><RequestFilters>
  <RedirectUrl>http://127.0.0.1/unsupported.html</RedirectUrl>
  <BlockedUserAgentList>
    <BlockedUserAgent><Family>IE</Family><Major>10</Major><Minor>0</Minor><Patch>0</Patch></BlockedUserAgent>
    <BlockedUserAgent><Family>Opera</Family><Major>12</Major><Minor>0</Minor><Patch>0</Patch></BlockedUserAgent>
  </BlockedUserAgentList>
</RequestFilters></Web>";

        const string OldIE = "Mozilla/5.0 (compatible; MSIE 9.0; Windows NT 6.1; Trident/5.0)";
        /// <summary>
        /// IE 11 has no MSIE token and is identified by Trident/7.0 and rv:11.0.
        /// </summary>
        const string IE11 = "Mozilla/5.0 (Windows NT 10.0; Trident/7.0; rv:11.0) like Gecko";
        const string Firefox = "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0";

        static AspNetSite s_site;

        [ClassInitialize]
        public static void Start(TestContext context)
        {
            s_site = new AspNetSite(WebConfigs.Create(
                "<add key=\"PersonId\" value=\"197001011234\"/><add key=\"Actor\" value=\"Actor_Client\"/>",
                "PRIVITIA.Welfare.Common.Web.TestUserModule",
                "PRIVITIA.Welfare.Common.Web.RequestFilters.RequestFiltersModule"), Meta);
        }

        [ClassCleanup]
        public static void Stop()
        {
            s_site?.Dispose();
        }

        [TestMethod]
        public void TestUserModuleSignsTheRequestInAsTheConfiguredUser()
        {
            // Firefox is sent so that the request filter, running in the same site, lets the
            // request reach the echo page.
            var response = s_site.Get("/page.echo", userAgent: Firefox);

            Assert.AreEqual(200, response.Item1, response.Item3);
            StringAssert.Contains(response.Item3, "PersonId=197001011234\n");
            StringAssert.Contains(response.Item3, "AuthenticationType=TestAuthentication\n");
            StringAssert.Contains(response.Item3, "Actor=Actor_Client\n");
        }

        [TestMethod]
        public void RequestFilterRedirectsABlockedUserAgent()
        {
            var response = s_site.Get("/page.echo", userAgent: OldIE);

            Assert.AreEqual(302, response.Item1, response.Item3);
            // The Location header is the configured RedirectUrl exactly as written.
            Assert.AreEqual("http://127.0.0.1/unsupported.html", response.Item2);
        }

        [TestMethod]
        public void RequestFilterLetsOtherUserAgentsThrough()
        {
            Assert.AreEqual(200, s_site.Get("/page.echo", userAgent: Firefox).Item1);
            // a newer version of a blocked family passes
            Assert.AreEqual(200, s_site.Get("/page.echo", userAgent: IE11).Item1);
        }
    }
}
