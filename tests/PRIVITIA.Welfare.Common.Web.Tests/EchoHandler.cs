/*
 * Test page: writes what the modules put in the request's context, one "key=value" line each.
 */
using System.Web;

namespace PRIVITIA.Welfare.Common.Web.Tests
{
    public class EchoHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            foreach (string key in new[] { "PersonId", "AuthenticationType", "Actor" })
                context.Response.Write(key + "=" + context.Items["PRIVITIA.Welfare.UserContext." + key] + "\n");
        }
    }
}
