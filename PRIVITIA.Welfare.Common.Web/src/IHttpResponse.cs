/*
 * The response side of IHttpContext: implemented over ASP.NET (HttpResponseWrap) and over the
 * self-hosted System.Net listener (HttpListenerResponseWrap).
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    /// <summary>
    /// Its members take the System.Web types HttpCookie and HttpCookieCollection, so every
    /// implementation, including one over HttpListener, has to deal in those cookie types.
    /// </summary>
    public interface IHttpResponse
    {
        IHttpCachePolicy Cache { get; }
        HttpCookieCollection Cookies { get; }
        void AppendCookie(HttpCookie cookie);
        void Clear();
        Encoding ContentEncoding { get; set; }
        string ContentType { get; set; }
        Stream OutputStream { get; }
        void End();
        void Write(string s);
        void Flush();
        void Redirect(string url);
        /// <summary>
        /// endResponse chooses whether the response is ended right after the redirect.
        /// </summary>
        void Redirect(string url, bool endResponse);
        DateTime ExpiresAbsolute { get; set; }
        void AddHeader(string name, string value);
        /// <summary>
        /// StatusCode and StatusDescription together make up the response's status line.
        /// </summary>
        int StatusCode { get; set; }
        string StatusDescription { get; set; }
        NameValueCollection Headers { get; }
    }
}
