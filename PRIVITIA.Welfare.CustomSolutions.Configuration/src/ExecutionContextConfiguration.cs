/*
 * Works out who a request runs as, which domain it targets and the sign-on user name. Each value
 * is read first from the query string and then from app settings via GetSetting. DomainId also
 * tries a segment of a REST URL path before any setting, and falls back last to the system domain.
 * The public properties ask for settings as optional, so a missing value gives a fallback or an
 * empty result instead of an exception.
 */
using System;
using System.Configuration;
using System.Web;
using PRIVITIA.Welfare.CustomSolutions.Configuration.Interfaces;
using PRIVITIA.Welfare.CustomSolutions.Configuration.Utils;

namespace PRIVITIA.Welfare.CustomSolutions.Configuration
{
    public class ExecutionContextConfiguration : IExecutionContextConfiguration
    {
        public string Actor
        {
            get
            {
                string result = GetSetting("Actor", false);
                // A missing or empty Actor setting falls back to the literal anonymous actor name.
                return !string.IsNullOrEmpty(result) ? result : "Actor_Anonymous";
            }
        }

        public string DomainId
        {
            get
            {
                // Order of precedence is the REST path segment, then the DomainId setting, then
                // the Domain setting, then the system domain's id.
                string result = GetDomainIdFromRestUrl();

                if (string.IsNullOrEmpty(result))
                {
                    result = GetSetting("DomainId", false);
                }

                if (string.IsNullOrEmpty(result))
                {
                    result = GetSetting("Domain", false);
                }

                if (string.IsNullOrEmpty(result))
                {
                    result = Common.Configuration.ConfigurationManager.SystemDomain.DomainId;
                }

                return result;
            }
        }

        public string UserName
        {
            get { return GetSetting("UserName", false); }
        }

        private string GetDomainIdFromRestUrl()
        {
            HttpContext ctx = HttpContext.Current;
            if (ctx == null)
            {
                return null;
            }

            int baseIndex = ctx.Request.Path.IndexOf("/rest/", StringComparison.OrdinalIgnoreCase);
            if (baseIndex == -1)
            {
                return null;
            }

            // Takes the text after "/rest/" (6 characters) and returns its second segment. For
            // "/app/rest/units/D42/list" the segments are units, D42 and list, so D42 is returned.
            // Empty segments from doubled slashes are dropped.
            String[] segments = ctx.Request.Path.Substring(baseIndex + 6)
                .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            if (segments.Length > 1)
            {
                return segments[1];
            }

            return null;
        }

        private string GetSetting(string name)
        {
            return GetSetting(name, true);
        }

        private string GetSetting(string name, bool required)
        {
            string result = QueryString.GetQueryStringSetting(name);
            if (string.IsNullOrEmpty(result))
            {
                result = Config.GetAppSetting(name);
            }

            if (required && string.IsNullOrEmpty(result))
            {
                // Only reached by callers that mark the setting as required.
                throw new ConfigurationErrorsException(string.Format("Setting \"{0}\" not found in either querystring or config", name));
            }

            return result;
        }
    }
}
