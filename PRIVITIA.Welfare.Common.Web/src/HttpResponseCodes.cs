/*
 * Answers an unauthorized request with a 403 error page after recording the attempt in the
 * security log. Each overload gathers user details, copies all except the Password entry into a
 * SecurityLog, and passes the log's report result with a heading to ErrorPage.ReturnError. The
 * non-obsolete overloads take the heading from domain configuration, localized by an optional
 * uiCulture query parameter, and fall back to the text Forbidden.
 */
using System;
using System.Collections.Generic;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.Web {
    public class HttpResponseCodes {
        [Obsolete("Please use function : Return403Forbidden(Dictionary<string, string> userInfo)")]
        public static void Return403Forbidden(HttpContext context) {
			SecurityLog log = new SecurityLog("HttpModule", "");
			// Direct cast: a non-dictionary item under this key throws, while an absent one only
			// means the log has no user details.
			var userInfo = (Dictionary<string, string>)context.Items["PRIVITIA.Welfare.UserContext.Properties"];
			if (userInfo != null) {
				foreach (var info in userInfo)
					if (info.Key != "Password")
						log.AddInformation(info.Key, info.Value);
			}
			string reportError = log.ReportInformation("User is not authorized.");
			ErrorPage.ReturnError(new HttpContextWrap(context), null, "Forbidden", "Forbidden 403", reportError);
        }

        public static void Return403Forbidden(Dictionary<string,string> userInfo) {
            Return403Forbidden("Http Module", new HttpContextWrap(HttpContext.Current), userInfo);
        }

        public static void Return403Forbidden(string source, IHttpContext context, Dictionary<string, string> userInfo) {
            string appKey = System.Configuration.ConfigurationManager.AppSettings["ApplicationKey"];
            string domain;
            // The log and the heading lookup use the Domain entry of userInfo, or an empty string
            // when there is none.
            if (userInfo == null || !userInfo.TryGetValue("Domain", out domain))
                domain = string.Empty;
            SecurityLog log = new SecurityLog(source, domain);
            if (userInfo != null) {
                foreach (var info in userInfo)
                    if (info.Key != "Password")
                        log.AddInformation(info.Key, info.Value);
            }
            string reportError = log.ReportInformation("User is not authorized.");
            ErrorPage.ReturnError(context, null, Get403ForbiddenMessage(domain, context), "", reportError);
        }

        public static void Return403Forbidden(HttpContext context, Dictionary<string, string> userInfo) {
            Return403Forbidden("Http Module", new HttpContextWrap(context), userInfo);
        }
        /// <summary>
        /// Returns the configured heading when the key exists, and the literal Forbidden otherwise.
        /// </summary>
        private static string Get403ForbiddenMessage(string domain, IHttpContext context) {
            ConfigurationReader reader = GetConfigurationReader(domain, context);
            if (!reader.ContainsKey("Common.Web.AuthorizationErrorHeadingText"))
                return "Forbidden";
            ConfigurationItem item = reader["Common.Web.AuthorizationErrorHeadingText"];
            return item.GetString();
        }

        /// <summary>
        /// A missing uiCulture uses the domain's default reader. An unknown culture name makes
        /// CultureInfo throw ArgumentException and also falls back to that reader.
        /// </summary>
        private static ConfigurationReader GetConfigurationReader(string domain, IHttpContext context) {
            string culture = context.Request.QueryString["uiCulture"];
            if (string.IsNullOrEmpty(culture))
                return ConfigurationManager.GetReader(domain);
            System.Globalization.CultureInfo cultureInfo;
            try {
                cultureInfo = new System.Globalization.CultureInfo(culture);
            } catch (ArgumentException) {
                return ConfigurationManager.GetReader(domain);
            }
            return ConfigurationManager.GetReader(domain, cultureInfo);
        }
    }
}
