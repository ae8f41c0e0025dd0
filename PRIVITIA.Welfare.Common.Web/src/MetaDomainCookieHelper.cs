/*
 * Works out which meta domain a web request belongs to and keeps that choice in a "metadomain"
 * cookie. The static property reads and writes it for the current HttpContext. GetMetaDomain tries
 * the query string first, then the cookie, then configuration.
 */
using System;
using PRIVITIA.Welfare.Common.Configuration;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class MetaDomainCookieHelper
    {
        /// <summary>
        /// The getter wraps HttpContext.Current so it can use the same lookup as GetMetaDomain.
        /// </summary>
        public static string MetaDomainCookie
        {
            get { return GetMetaDomain(new HttpContextWrap(HttpContext.Current)); }
            set
            {
                var context = HttpContext.Current;

                // A cookie is appended only when the request lacks it or holds another value, so
                // an unchanged domain adds no Set-Cookie to the response.
                if (context.Request.Cookies.Get("metadomain") == null || context.Request.Cookies.Get("metadomain").Value != value)
                {
                    var cookie = new HttpCookie("metadomain", value);
                    context.Response.AppendCookie(cookie);
                }
            }
        }

        /// <summary>
        /// The request's meta domain: its "domain" query parameter, else its "metadomain" cookie,
        /// else the only configured domain or the configured debug domain.
        /// </summary>
        public static string GetMetaDomain(IHttpContext context)
        {
            {
                string metaDomain = null;

                metaDomain = context.Request.QueryString["domain"];
                // An empty "domain" parameter counts as absent and falls through to the cookie.
                if (string.IsNullOrEmpty(metaDomain))
                {

                    var cookie = context.Request.Cookies.Get("metadomain");
                    if (cookie == null)
                    {
                        // If configuration is not initialized and there is neither a parameter nor
                        // a cookie, the method returns null and does not throw.
                        if (ConfigurationManager.IsInitialized)
                        {
                            var domains = ConfigurationManager.ListDomains();
                            var domainCount = domains.Count;
                            // Exactly one configured domain is used directly; with zero or
                            // several, the system domain's Developer.DebugDomain setting decides,
                            // and its absence throws.
                            if (domainCount == 1)
                            {
                                metaDomain = domains[0].DomainId;
                            }
                            else
                            {
                                var reader = ConfigurationManager.GetReader(ConfigurationManager.SystemDomain);
                                if (reader.ContainsKey("Developer.DebugDomain"))
                                {
                                    metaDomain = reader.ReadString("Developer.DebugDomain");
                                }
                                else
                                {
                                    throw new ApplicationException("No domain found!");
                                }
                            }
                        }
                    }
                    else
                    {
                        // The cookie value is returned as it is, even when it is empty.
                        metaDomain = cookie.Value;
                    }
                }
                return metaDomain;
            }
        }
    }
}
