/*
 * Single logout operation taking the concrete System.Web HttpContext plus identifying strings and
 * user info.
 */
using System.Collections.Generic;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public interface IWebLogout
    {
        void IWebLogout_Execute(HttpContext context, string domain, string actor, string federationProfile, Dictionary<string, string> userInfo);
    }
}
