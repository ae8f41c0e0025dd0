/*
 * A web sign-in method (e.g. SAML): runs the sign-in exchange of a request for a domain and actor,
 * and on success gives the signed-in user's properties.
 */
using System.Collections.Generic;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public interface IWebAuthentication
    {
        bool Execute(HttpContext context, string domain, string actor, string federationProfile, out Dictionary<string, string> userInfo);
        bool Execute(IHttpContext context, string domain, string actor, string federationProfile, out Dictionary<string, string> userInfo);
    }
}
