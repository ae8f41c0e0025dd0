/*
 * Chooses the scheme a URL should use and rewrites URLs to carry it. Each public overload ends in
 * GetPreferredSchemeIfHttp, either directly or through GetPreferredScheme(Uri,
 * NameValueCollection). When load balancer headers are enabled, a non-empty X-Forwarded-Proto
 * header wins. Otherwise an http or https scheme is swapped for the configured preferred scheme.
 * The Replace methods keep the text from "://" onward and put the chosen scheme in front of it.
 */
using System;
using System.Collections.Specialized;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web.Helpers
{
    public class URISchemeHelper
    {
        private const string SchemeDivider = "://";
        private readonly HelperConfiguration _configuration;

        /// <summary>
        /// Builds the helper from the system domain's configuration reader.
        /// </summary>
        public URISchemeHelper() : this(ConfigurationManager.SystemDomain.GetReader())
        {
        }

        public URISchemeHelper(IConfigurationReader2 reader)
        {
            _configuration = new HelperConfiguration(reader);
        }

        [Obsolete("Use GetPreferredScheme(IHttpRequest) or GetPreferredScheme(Uri, NameValueCollection) instead as it can check headers for X-Forwarded-Proto")]
        public string GetPreferredScheme(string originalUrlScheme)
        {
            return GetPreferredSchemeIfHttp(originalUrlScheme);
        }

        public string GetPreferredScheme(IHttpRequest request)
        {
            return GetPreferredScheme(request.Url, request.Headers);
        }

        public string GetPreferredScheme(Uri uri, NameValueCollection headers)
        {
            if (_configuration.UseLoadBalancerHeaders)
            {
                // The header value is returned as sent, with no check that it is http or https and
                // no change of case.
                string forwardedScheme = headers["X-Forwarded-Proto"];
                if (!string.IsNullOrEmpty(forwardedScheme)) return forwardedScheme;
            }

            return GetPreferredSchemeIfHttp(uri.Scheme);
        }

        [Obsolete("Use ReplaceSchemeIfNecessary(IHttpRequest) or ReplaceSchemeIfNecessary(Uri, NameValueCollection) instead as it can check headers for X-Forwarded-Proto")]
        public string ReplaceSchemeIfNeccesary(string url)
        {
            int schemeEndIndex = url.IndexOf(SchemeDivider, StringComparison.Ordinal);
            if (schemeEndIndex != -1)
            {
                return GetPreferredScheme(url.Substring(0, schemeEndIndex)) + url.Substring(schemeEndIndex);
            }
            return url;
        }

        public string ReplaceSchemeIfNeccesary(IHttpRequest request)
        {
            return ReplaceSchemeIfNeccesary(request.Url, request.Headers);
        }

        public string ReplaceSchemeIfNeccesary(Uri uri, NameValueCollection headers)
        {
            // ToString gives the canonical, unescaped form of the URI, which can differ from the
            // text that was parsed. V2 uses OriginalString instead.
            string uriStr = uri.ToString();
            int schemeEndIndex = uriStr.IndexOf(SchemeDivider, StringComparison.Ordinal);
            if (schemeEndIndex != -1)
            {
                return GetPreferredScheme(uri, headers) + uriStr.Substring(schemeEndIndex);
            }
            return uriStr;
        }

        public string ReplaceSchemeIfNeccesaryV2(IHttpRequest request)
        {
            return ReplaceSchemeIfNeccesaryV2(request.Url, request.Headers);
        }

        public string ReplaceSchemeIfNeccesaryV2(Uri uri, NameValueCollection headers)
        {
            string uriStr = uri.OriginalString;
            int schemeEndIndex = uriStr.IndexOf(SchemeDivider, StringComparison.Ordinal);
            if (schemeEndIndex != -1)
            {
                string scheme = GetPreferredScheme(uri, headers);
                if (scheme.Equals("https", StringComparison.OrdinalIgnoreCase) && uriStr.Contains(":80/"))
                    uriStr = uriStr.Replace(":80/", ":443/");
                return scheme + uriStr.Substring(schemeEndIndex);
            }
            return uriStr;
        }

        private string GetPreferredSchemeIfHttp(string originalUrlScheme)
        {
            // Other schemes, and a null scheme, pass through unchanged. An empty configured
            // preference also leaves http or https as they are.
            if (EqualsIgnoreCase(originalUrlScheme, "http") || EqualsIgnoreCase(originalUrlScheme, "https"))
            {
                string preferredScheme = _configuration.PreferredUriScheme;
                if (!string.IsNullOrEmpty(preferredScheme)) return preferredScheme;
            }

            return originalUrlScheme;
        }

        private static bool EqualsIgnoreCase(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
