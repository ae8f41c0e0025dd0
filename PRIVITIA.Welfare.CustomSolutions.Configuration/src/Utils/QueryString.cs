/*
 * Looks up a named query-string parameter on whichever request is current: an ASP.NET HttpContext
 * request, or else a WCF operation's request message. It returns a default when there is no
 * request or the value is empty. The private properties re-read the ambient contexts on every
 * access rather than caching them.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Web;
using PRIVITIA.Welfare.Common.Web;

namespace PRIVITIA.Welfare.CustomSolutions.Configuration.Utils
{
    internal class QueryString
    {
        private static HttpContext Context
        {
            get { return HttpContext.Current; }
        }

        private static OperationContext OperationContext
        {
            get { return OperationContext.Current; }
        }

        private static RequestContext RequestContext
        {
            get { return OperationContext == null ? null : OperationContext.RequestContext; }
        }

        private static HttpRequest Request
        {
            get { return Context == null ? null : Context.Request; }
        }

        public static string GetQueryStringSetting(string name)
        {
            return GetQueryStringSetting(name, String.Empty);
        }

        public static string GetQueryStringSetting(string name, string defaultSetting)
        {
            // With neither an ASP.NET nor a WCF request in scope, the default is returned straight
            // away.
            if (Request == null && RequestContext == null)
            {
                return defaultSetting;
            }

            var result = defaultSetting;

            // When both contexts exist, the ASP.NET request wins and the WCF message is not
            // consulted.
            if (Request != null)
            {
                result = Request.QueryString[name];
                if (string.IsNullOrEmpty(result))
                {
                    result = defaultSetting;
                }
            }
            else if (RequestContext != null)
            {
                // The WCF path reads the query from the message's To address, and Uri.Query keeps
                // its leading '?'.
                Uri url = RequestContext.RequestMessage.Headers.To;
                QueryStrings queryStrings = new QueryStrings(url.Query);
                result = queryStrings[name];
                if (string.IsNullOrEmpty(result))
                {
                    result = defaultSetting;
                }
            }

            return result;
        }
    }
}
