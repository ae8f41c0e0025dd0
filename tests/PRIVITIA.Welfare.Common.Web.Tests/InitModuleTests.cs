/*
 * Runs InitModule in a site with EchoHandler and requests a page with xinit=true; the body must be
 * InitModule.html from the site folder rather than the echo lines, so the module answers the
 * request itself.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class InitModuleTests
    {
        [TestMethod]
        public void InitModuleSendsThePageOfTheApplicationFolder()
        {
            using (var site = new AspNetSite(WebConfigs.Create("", "PRIVITIA.Welfare.Common.Web.InitModule"), ""))
            {
                // the default setting: InitModule.html, a path relative to the application
                site.WriteFile("InitModule.html", "<p>Starting</p>");

                var response = site.Get("/page.echo?xinit=true");

                Assert.AreEqual(200, response.Item1, response.Item3);
                Assert.AreEqual("<p>Starting</p>", response.Item3);
            }
        }
    }
}
