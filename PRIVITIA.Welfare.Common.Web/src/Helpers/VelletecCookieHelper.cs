/*
 * Builds System.Web cookies whose HttpOnly flag comes from a per-cookie configuration key in the
 * system domain, and is on when that key is missing. The current overload also marks a cookie
 * Secure when the request arrived over HTTPS, either directly or as reported by X-Forwarded-Proto.
 * It keeps SameSite=None only for secure cookies sent to browsers that the validator accepts.
 */
using System;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Validators;

namespace PRIVITIA.Welfare.Common.Web.Helpers
{
    public class VelletecCookieHelper
    {
        public const string MetadomainCookieName = "metadomain";
        public const string MetadomainCookieHttpOnlyConfigurationKey = "Common.Web.IDP.Cookies.MetadomainCookieHttpOnly";
        
        public const string SameSiteNone = "Common.Web.UseSameSiteNoneProperty";

        public const string IdpCookieName = "IDP";
        public const string IdpCookieHttpOnlyConfigurationKey = "Common.Web.IDP.Cookies.IDPCookieHttpOnly";
        /// <summary>
        /// Sets only HttpOnly, leaving Secure and SameSite at the HttpCookie defaults.
        /// </summary>
        [Obsolete("Obsolete method, use GetHttpCookie(string cookieName, string cookieValue, string configurationKey, IHttpContext context)")]
        public static HttpCookie GetHttpCookie(string cookieName, string cookieValue, string configurationKey)
        {
            bool httpOnly;
            if (!ConfigurationManager.GetReader(ConfigurationManager.SystemDomain).TryGetBool(configurationKey, out httpOnly))
            {
                httpOnly = true;
            }

            return new HttpCookie(cookieName, cookieValue) {HttpOnly = httpOnly};
        }

        public static bool HttpOnlyEnabledForKey(string httpOnlyConfigurationKey)
        {
            bool httpOnly;
            if (!ConfigurationManager.GetReader(ConfigurationManager.SystemDomain).TryGetBool(httpOnlyConfigurationKey, out httpOnly))
            {
                return true;
            }
            return httpOnly;
        }

        public static HttpCookie GetHttpCookie(string cookieName, string cookieValue, string httpOnlyConfigurationKey, IHttpContext context, DateTime? expires = default(DateTime?), SameSiteMode sameSiteMode = SameSiteMode.None)
        {
            bool httpOnly = HttpOnlyEnabledForKey(httpOnlyConfigurationKey);
            bool secure = UseSecure(context);
            var httpCookie = new HttpCookie(cookieName, cookieValue) { HttpOnly = httpOnly, Secure = secure, SameSite = sameSiteMode };
            // None is kept only when the cookie is Secure and the user agent passes
            // DoesSupportSameSiteNone; otherwise SameSite becomes the value -1 cast to
            // SameSiteMode. Other modes are kept as given.
            if (sameSiteMode == SameSiteMode.None)
            {
                if (!(secure && BrowserSettingValidator.DoesSupportSameSiteNone(context.Request.UserAgent)))
                    httpCookie.SameSite = (SameSiteMode)(-1);
            }
            
            // Without a value, the cookie's expiry is left unset.
            if (expires.HasValue)
            {
                httpCookie.Expires = expires.Value;
            }

            return httpCookie;
        }

        private static bool UseSecure(IHttpContext context)
        {
            if (context.Request.Url.Scheme == "https")
            {
                return true;
            }
            // Also covers TLS ended at a proxy that forwards plain HTTP; the header comparison
            // ignores case, so 'HTTPS' counts too.
            return string.Equals(context.Request.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase);
        }
    }
}
