/*
 * Exposes an HttpWebResponse through IHttpWebResponse, so callers, including those handling
 * HttpWebException, can read status, headers and body without the concrete type. Every member
 * forwards to the wrapped response, so its lifetime rules apply: the body comes from
 * GetResponseStream, and Close releases the connection.
 */
using System;
using System.IO;
using System.Net;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class HttpWebResponseWrap : IHttpWebResponse
    {
        private readonly HttpWebResponse _response;

        public HttpWebResponseWrap(HttpWebResponse response)
        {
            _response = response;
        }

        #region IHttpWebResponse Members

        public string CharacterSet
        {
            get { return _response.CharacterSet; }
        }

        /// <summary>
        /// This is the Content-Encoding header, such as gzip, not the character set; CharacterSet
        /// holds that.
        /// </summary>
        public string ContentEncoding
        {
            get { return _response.ContentEncoding; }
        }

        public long ContentLength
        {
            get { return _response.ContentLength; }
        }

        public string ContentType
        {
            get { return _response.ContentType; }
        }

        /// <summary>
        /// The only settable member; setting it replaces the response's cookie collection.
        /// </summary>
        public CookieCollection Cookies
        {
            get { return _response.Cookies; }
            set { _response.Cookies = value; }
        }

        public WebHeaderCollection Headers
        {
            get { return _response.Headers; }
        }

        public bool IsMutuallyAuthenticated
        {
            get { return _response.IsMutuallyAuthenticated; }
        }

        public DateTime LastModified
        {
            get { return _response.LastModified; }
        }

        public string Method
        {
            get { return _response.Method; }
        }

        public Version ProtocolVersion
        {
            get { return _response.ProtocolVersion; }
        }

        public Uri ResponseUri
        {
            get { return _response.ResponseUri; }
        }

        public string Server
        {
            get { return _response.Server; }
        }

        public HttpStatusCode StatusCode
        {
            get { return _response.StatusCode; }
        }

        public string StatusDescription
        {
            get { return _response.StatusDescription; }
        }

        public void Close()
        {
            _response.Close();
        }

        public string GetResponseHeader(string headerName)
        {
            return _response.GetResponseHeader(headerName);
        }

        /// <summary>
        /// The stream belongs to the response and is closed along with it by Close.
        /// </summary>
        public Stream GetResponseStream()
        {
            return _response.GetResponseStream();
        }

        #endregion IHttpWebResponse Members
    }
}
