/*
 * HTTP module whose BeginRequest handler, for requests that are not service calls and carry no
 * Domain query parameter, replaces the response with a plain page linking to each configured
 * domain and ends the request.
 */
using System;
using System.Collections.Generic;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using System.Web.UI;

namespace PRIVITIA.Welfare.Common.Web
{
    public class DomainSelectorModule : IHttpModule
    {
        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
        }

        private void context_BeginRequest(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;

            if (!Security.HttpModuleBase.IsServiceCall(app.Request.Url))
            {
                QueryStrings currentQuery = new QueryStrings(app.Context.Request.QueryString.ToString());
                // Both spellings are checked; a request that already names a domain passes through
                // untouched.
                if (!currentQuery.ContainsKey("Domain") && !currentQuery.ContainsKey("domain"))
                {
                    List<ConfigurationDomain> domains = ConfigurationManager.ListDomains();
                    app.Context.Response.Write("<html>");
                    app.Context.Response.Write("<body>");
                    foreach (var domain in domains)
                    {
                        // Each link repeats the raw URL with Domain=<id> appended, using '&' when
                        // a query string exists: '/page.aspx?x=1' becomes
                        // '/page.aspx?x=1&Domain=2'.
                        app.Context.Response.Write(
                            "<a href=\"" + HttpUtility.HtmlAttributeEncode(app.Context.Request.RawUrl + (app.Context.Request.RawUrl.Contains("?") ? "&" : "?") + "Domain=" + domain.DomainId) + "\">"
                            );
                        app.Context.Response.Write(domain.DomainName);
                        app.Context.Response.Write("</a>");
                        app.Context.Response.Write("<br />");
                    }

                    app.Context.Response.Write("</body>");
                    app.Context.Response.Write("</html>");
                    app.Context.Response.Flush();
                    // Ending the response stops further pipeline processing, so the requested page
                    // does not run until a domain is chosen.
                    app.Context.Response.End();

                }
            }
        }
    }
}
