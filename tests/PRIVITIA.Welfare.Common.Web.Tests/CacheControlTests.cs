/*
 * Serves files of a temporary ASP.NET site through SendFileHandler, which Web.config maps to
 * *.send, so CacheControl.SendFile answers real HTTP requests. The test checks the status code for
 * a file that is absent and for one written into the site folder.
 */
using System.IO;
using System.Web;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    /// <summary>
    /// CacheControl.SendFile answering real requests for files in the site's folder
    /// </summary>
    [TestClass]
    public class CacheControlTests
    {
        const string WebConfig = "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"MetaServiceUri\" value=\"file://{folder}/meta.xml\"/></appSettings><system.web><customErrors mode=\"Off\"/><httpHandlers>" +
            "<add verb=\"*\" path=\"*.send\" type=\"PRIVITIA.Welfare.Common.Web.Tests.SendFileHandler, PRIVITIA.Welfare.Common.Web.Tests\"/>" +
            "</httpHandlers></system.web></configuration>";

        [TestMethod]
        public void SendFileAnswers404ForAMissingFile()
        {
            using (var site = new AspNetSite(WebConfig, ""))
            {
                // WriteFile puts the file in the site's folder, which is also
                // HttpRuntime.AppDomainAppPath inside the site, so the handler finds it by its
                // plain name.
                site.WriteFile("present.txt", "file body");

                // missing.txt is never written, so the expected status is 404; present.txt,
                // written above, must give 200.
                Assert.AreEqual(404, site.Get("/file.send?name=missing.txt").Item1);
                Assert.AreEqual(200, site.Get("/file.send?name=present.txt").Item1);
            }
        }
    }

    /// <summary>
    /// Test page: sends the site's file named by the "name" parameter through CacheControl
    /// </summary>
    public class SendFileHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // The name parameter is joined to the application folder unchanged, e.g.
            // name=present.txt gives the folder's present.txt.
            string file = Path.Combine(HttpRuntime.AppDomainAppPath, context.Request.QueryString["name"]);
            new CacheControl(context.Response, context.Request, file).SendFile();
        }
    }
}
