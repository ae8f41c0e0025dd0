/*
 * String and Uri helpers the SAML bindings use: upper-case percent escapes for the signed redirect
 * query (saml-bindings 3.4.4.1), query parameters read raw as sent, and building the logout
 * redirect addresses from the request URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace PRIVITIA.Welfare.Common.SAML
{
    public static class SamlUriExtensions
    {
        /// <summary>
        /// "a%2fb" becomes "a%2Fb"; only the hex digits of escapes change.
        /// </summary>
        public static string UrlEncodeUpperCase(this string value)
        {
            return value == null ? null : Regex.Replace(value, "%[0-9a-fA-F]{2}", m => m.Value.ToUpperInvariant());
        }

        /// <summary>
        /// The query parameters exactly as they stand in the URL, still URL-encoded, so that a
        /// signature over them can be checked.
        /// </summary>
        public static NameValueCollection GetQueryParamsAsNameValueCollection(this Uri uri)
        {
            var result = new NameValueCollection();
            foreach (var pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                result.Add(index < 0 ? pair : pair.Substring(0, index), index < 0 ? string.Empty : pair.Substring(index + 1));
            }
            return result;
        }

        /// <summary>
        /// The URL without the named parameters, with the given ones added (replacing any of the same name).
        /// </summary>
        public static Uri RemoveAndAddParameterToUrl(this Uri uri, IEnumerable<string> remove, IDictionary<string, string> add)
        {
            var query = HttpUtility.ParseQueryString(uri.Query);
            foreach (var key in remove.Concat(add.Keys))
            {
                query.Remove(key);
            }
            foreach (var pair in add)
            {
                query.Add(pair.Key, pair.Value);
            }
            return new UriBuilder(uri) { Query = query.ToString() }.Uri;
        }

        /// <summary>
        /// As RemoveAndAddParameterToUrl, on the page named in place of the request's last path segment.
        /// </summary>
        public static Uri RemoveAndAddParameterToUrlAndAlterPage(this Uri uri, string page, IEnumerable<string> remove, IDictionary<string, string> add)
        {
            var moved = new UriBuilder(uri) { Path = new Uri(uri, page).AbsolutePath }.Uri;
            return moved.RemoveAndAddParameterToUrl(remove, add);
        }

        /// <summary>
        /// A URL relative to the request URL (e.g. "logout.aspx?x=1") made absolute.
        /// </summary>
        public static Uri MakeAbsoluteUriAsUri(this Uri uri, string relative)
        {
            return new Uri(uri, relative);
        }
    }
}
