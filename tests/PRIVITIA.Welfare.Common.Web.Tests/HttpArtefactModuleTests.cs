/*
 * Runs HttpArtefactModule in a temporary site with two session pages: one writes "page", the other
 * the name of the user in the session's ExecutionContext. One test checks that only a boolean
 * logout=true ends the request before the page. The other starts a local identity provider, points
 * the meta configuration's idp address at it, and checks that an artifact issued for a user signs
 * in that user, while a user name passed as the artifact does not.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Web;
using System.Web.SessionState;
using IdentityProvider;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class HttpArtefactModuleTests
    {
        /// <summary>
        /// Both handlers implement IRequiresSessionState, so the session exists for the module and
        /// the pages on these requests.
        /// </summary>
        const string WebConfig = "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"MetaServiceUri\" value=\"file://{folder}/meta.xml\"/></appSettings><system.web><customErrors mode=\"Off\"/>" +
            "<httpModules><add name=\"HttpArtefactModule\" type=\"PRIVITIA.Welfare.Common.Web.HttpArtefactModule, PRIVITIA.Welfare.Common.Web\"/></httpModules>" +
            "<httpHandlers><add verb=\"*\" path=\"*.session\" type=\"PRIVITIA.Welfare.Common.Web.Tests.SessionPageHandler, PRIVITIA.Welfare.Common.Web.Tests\"/>" +
            "<add verb=\"*\" path=\"*.user\" type=\"PRIVITIA.Welfare.Common.Web.Tests.SessionUserHandler, PRIVITIA.Welfare.Common.Web.Tests\"/></httpHandlers>" +
            "</system.web></configuration>";

        [TestMethod]
        public void LogoutParameterThatIsNotABooleanLeavesTheRequestRunning()
        {
            using (var site = new AspNetSite(WebConfig, ""))
            {
                // logout=1 does not parse as a boolean, so the page must still run and write
                // "page".
                var response = site.Get("/page.session?logout=1");
                Assert.AreEqual(200, response.Item1, response.Item3);
                Assert.AreEqual("page", response.Item3);

                // logout=true ends the request before the page
                response = site.Get("/page.session?logout=true");
                Assert.AreEqual(200, response.Item1, response.Item3);
                // Status 200 with an empty body shows the request ended before SessionPageHandler
                // wrote anything.
                Assert.AreEqual("", response.Item3);
            }
        }

        [TestMethod]
        public void DesktopAppSignsInTheUserOfTheArtifactNotTheArtifactItself()
        {
            // Takes a free loopback port by binding port 0 and releasing it, for the identity
            // provider server.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var idp = new IdentityProviderServer(port, new IdentityStore("idp")))
            using (var site = new AspNetSite(WebConfig, ""))
            {
                // the identity provider's address (mak idp) and its REST client
                site.WriteFile("meta.xml", "<Meta><Common><Services><SysLog><SysLogServiceUri>file://{folder}/syslog.txt</SysLogServiceUri></SysLog></Services>" +
                    "<Features><System_UseRestIpService>true</System_UseRestIpService></Features></Common>" +
                    "<Public><Address><idp>" + idp.Url + "</idp></Address></Public></Meta>");
                // Issues artifacts for a new identity whose UserId is anna and keeps the first of
                // the returned array.
                string artifact = idp.Store.CreateArtifacts(idp.Store.CreateIdentity(null, new Dictionary<string, string> { { "UserId", "anna" } }, true), 1)[0];

                // The page must show anna, the user behind the artifact, not the artifact string
                // itself.
                var response = site.Get("/page.user?app=desktopweb&artifact=" + artifact);
                Assert.AreEqual(200, response.Item1, response.Item3);
                Assert.AreEqual("anna", response.Item3);

                // a user name given as the artifact signs no one in
                response = site.Get("/page.user?app=desktopweb&artifact=mallory");
                // Only inequality is asserted: the page may write nothing or another name, but not
                // mallory.
                Assert.AreNotEqual("mallory", response.Item3);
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

    /// <summary>
    /// Test page with session state: writes the name of the session's user
    /// </summary>
    public class SessionUserHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // The session holds the ExecutionContext under this key; null means no one is signed
            // in.
            var user = (ExecutionContext)context.Session["PRIVITIA.ExecutionContext"];
            context.Response.ContentType = "text/plain";
            // With no user the body is empty, which is what the mallory case may see.
            context.Response.Write(user == null ? "" : user.CurrentPrincipal.Identity.Name);
        }
    }
}
