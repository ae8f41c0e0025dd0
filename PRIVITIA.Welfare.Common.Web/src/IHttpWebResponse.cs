/*
 * Read-side view of an HTTP response through members matching System.Net.HttpWebResponse, returned
 * by IHttpWebRequest. The body is read with GetResponseStream and released with Close.
 */
using System;
using System.IO;
using System.Net;

namespace PRIVITIA.Welfare.Common.Web
{
    public interface IHttpWebResponse
    {
        string CharacterSet { get; }

        string ContentEncoding { get; }

        long ContentLength { get; }

        string ContentType { get; }

        /// <summary>
        /// The only settable member.
        /// </summary>
        CookieCollection Cookies { get; set; }

        WebHeaderCollection Headers { get; }

        bool IsMutuallyAuthenticated { get; }

        DateTime LastModified { get; }

        string Method { get; }

        Version ProtocolVersion { get; }

        Uri ResponseUri { get; }

        string Server { get; }

        HttpStatusCode StatusCode { get; }

        string StatusDescription { get; }

        void Close();

        string GetResponseHeader(string headerName);

        Stream GetResponseStream();
    }
}
