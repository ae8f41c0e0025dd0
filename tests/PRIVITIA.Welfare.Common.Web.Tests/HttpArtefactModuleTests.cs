using System.Web;
using System.Web.SessionState;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class HttpArtefactModuleTests
    {
        const string WebConfig = "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"MetaServiceUri\" value=\"file://{folder}/meta.xml\"/></appSettings><system.web><customErrors mode=\"Off\"/>" +
            "<httpModules><add name=\"HttpArtefactModule\" type=\"PRIVITIA.Welfare.Common.Web.HttpArtefactModule, PRIVITIA.Welfare.Common.Web\"/></httpModules>" +
            "<httpHandlers><add verb=\"*\" path=\"*.session\" type=\"PRIVITIA.Welfare.Common.Web.Tests.SessionPageHandler, PRIVITIA.Welfare.Common.Web.Tests\"/></httpHandlers>" +
            "</system.web></configuration>";

        [TestMethod]
        public void LogoutParameterThatIsNotABooleanLeavesTheRequestRunning()
        {
            using (var site = new AspNetSite(WebConfig, ""))
            {
                var response = site.Get("/page.session?logout=1");
                Assert.AreEqual(200, response.Item1, response.Item3);
                Assert.AreEqual("page", response.Item3);

                // logout=true ends the request before the page
                response = site.Get("/page.session?logout=true");
                Assert.AreEqual(200, response.Item1, response.Item3);
                Assert.AreEqual("", response.Item3);
            }
        }
    }

    /// <summary>
    /// Test page with session state: writes "page"
    /// </summary>
    public class SessionPageHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Write("page");
        }
    }
}
