/*
 * Runs a site whose module attaches two BeginRequest handlers through HttpApplicationWrap, each
 * counting its calls in the request's Items, and a *.calls page that writes both counts. A single
 * request must show each handler called exactly once, so the wrap neither drops a handler nor runs
 * one twice.
 */
using System;
using System.Web;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    [TestClass]
    public class HttpApplicationWrapTests
    {
        const string WebConfig = "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"MetaServiceUri\" value=\"file://{folder}/meta.xml\"/></appSettings><system.web><customErrors mode=\"Off\"/>" +
            "<httpModules><add name=\"TwoHandlers\" type=\"PRIVITIA.Welfare.Common.Web.Tests.TwoBeginRequestHandlersModule, PRIVITIA.Welfare.Common.Web.Tests\"/></httpModules>" +
            "<httpHandlers><add verb=\"*\" path=\"*.calls\" type=\"PRIVITIA.Welfare.Common.Web.Tests.BeginRequestCallsHandler, PRIVITIA.Welfare.Common.Web.Tests\"/></httpHandlers>" +
            "</system.web></configuration>";

        [TestMethod]
        public void EachBeginRequestHandlerRunsOncePerRequest()
        {
            using (var site = new AspNetSite(WebConfig, ""))
            {
                var response = site.Get("/page.calls");

                // The body is the assertion's message, so a server error page shows up in the
                // failure.
                Assert.AreEqual(200, response.Item1, response.Item3);
                // A handler run twice or lost would show as, e.g., "first=2 second=1" or "first=1
                // second=".
                Assert.AreEqual("first=1 second=1", response.Item3);
            }
        }
    }

    /// <summary>
    /// Attaches two handlers to BeginRequest through HttpApplicationWrap; each counts its calls in the request's Items
    /// </summary>
    public class TwoBeginRequestHandlersModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            IHttpApplication wrap = new HttpApplicationWrap(context);
            // The sender is the HttpApplication, whose Context gives the current request's Items.
            wrap.BeginRequest += (sender, e) => Count((HttpApplication)sender, "first");
            wrap.BeginRequest += (sender, e) => Count((HttpApplication)sender, "second");
        }

        private static void Count(HttpApplication app, string name)
        {
            // Items keeps the count as a boxed object; a missing key gives null, read as 0, so the
            // first call stores 1.
            app.Context.Items[name] = (int)(app.Context.Items[name] ?? 0) + 1;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Test page: writes the counts of TwoBeginRequestHandlersModule
    /// </summary>
    public class BeginRequestCallsHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // A count that was never set is null in Items and writes as an empty string.
            context.Response.Write("first=" + context.Items["first"] + " second=" + context.Items["second"]);
        }
    }
}
