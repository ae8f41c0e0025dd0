/*
 * The request side of IHttpContext: implemented over ASP.NET (HttpRequestWrap) and over the
 * self-hosted System.Net listener (HttpListenerRequestWrap).
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public interface IHttpRequest
    {
        Uri Url { get; }
        Uri UrlReferrer { get; }
        NameValueCollection Form { get; }
        HttpCookieCollection Cookies { get; }
        NameValueCollection QueryString { get; }
        string HttpMethod { get; }
        NameValueCollection ServerVariables { get; }
        string UserHostAddress { get; }
        NameValueCollection Headers { get; }
        X509Certificate2 X509Certificate2 { get; }
        string UserAgent { get; }
        string RawUrl { get; }
        bool IsSecureConnection { get; }
        IPEndPoint LocalEndPoint { get; }
        IPEndPoint RemoteEndPoint { get; }
        /// <summary>
        /// When the request came in (UTC)
        /// </summary>
        DateTime Created { get; }
    }
}
