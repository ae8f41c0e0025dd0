/*
 * Pins down the order in which ExecutionContextConfiguration resolves DomainId. A domain segment
 * in a /rest/ request path comes first, then the query string outside REST, then configured
 * settings. An empty Actor falls back to a fixed anonymous name. Each test installs its own
 * HttpContext.Current, which Cleanup clears together with the overrides.
 */
using System.IO;
using System.Web;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.CustomSolutions.Configuration.Utils;

namespace PRIVITIA.Welfare.CustomSolutions.Configuration.Tests
{
    [TestClass]
    public class ExecutionContextConfigurationTest
    {
        [TestCleanup]
        public void Cleanup()
        {
            HttpContext.Current = null;
            Config.ClearCustomConfiguration();
        }

        /// <summary>
        /// Only the request part matters to these tests; the response is given a throwaway
        /// StringWriter because the HttpResponse constructor needs a writer.
        /// </summary>
        private static void Request(string url, string query = "")
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", url, query), new HttpResponse(new StringWriter()));
        }

        [TestMethod]
        public void DomainIdFromRestPathComesBeforeSettings()
        {
            Config.CustomConfiguration["DomainId"] = "settings-domain";
            // The segment after the resource name in /rest/persons/{domain}/list is expected as
            // the domain, even though a settings value was set just above.
            Request("http://localhost/rest/persons/path-domain/list");
            Assert.AreEqual("path-domain", new ExecutionContextConfiguration().DomainId);
        }

        [TestMethod]
        public void RestMarkerInQueryStringIsNoRestPath()
        {
            Config.CustomConfiguration["DomainId"] = "settings-domain";
            // Only the path is inspected for the REST marker, so the same pattern inside a query
            // value leaves DomainId to the settings.
            Request("http://localhost/app/page.aspx", "ReturnUrl=/rest/persons/query-domain/list");
            Assert.AreEqual("settings-domain", new ExecutionContextConfiguration().DomainId);
        }

        [TestMethod]
        public void DomainIdFromSettingsWithoutRequest()
        {
            Config.CustomConfiguration["DomainId"] = "settings-domain";
            Assert.AreEqual("settings-domain", new ExecutionContextConfiguration().DomainId);
        }

        [TestMethod]
        public void QueryStringComesBeforeAppSettingsOutsideRest()
        {
            Request("http://localhost/app/page.aspx", "DomainId=query-domain");
            Assert.AreEqual("query-domain", new ExecutionContextConfiguration().DomainId);
        }

        [TestMethod]
        public void ActorDefaultsToAnonymous()
        {
            // An empty string is expected to count as unset, not only a missing key.
            Config.CustomConfiguration["Actor"] = "";
            Assert.AreEqual("Actor_Anonymous", new ExecutionContextConfiguration().Actor);
        }
    }
}
