/*
 * Presents a System.Net listener response through IHttpResponse, forwarding status, headers,
 * encoding and body writes to it. The Log callback given at construction runs once End closes the
 * response, which lets the owning context record the finished request. Members with no listener
 * counterpart, such as Cache and Cookies, throw.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class HttpListenerResponseWrap : IHttpResponse
    {
        private readonly System.Net.HttpListenerResponse _response;
        private readonly Log _log;

        /// <summary>
        /// Supplies a callback that does nothing, for contexts that do not log.
        /// </summary>
        public HttpListenerResponseWrap(System.Net.HttpListenerResponse response)
            : this(response, () => { })
        {
        }

        public HttpListenerResponseWrap(System.Net.HttpListenerResponse response, Log log)
        {
            _response = response;
            _log = log;
        }
        #region IHttpResponse Members

        public IHttpCachePolicy Cache
        {
            get { throw new NotImplementedException(); }
        }

        public HttpCookieCollection Cookies
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Only name, value, path and domain are carried over; expiry, Secure and HttpOnly settings
        /// of the HttpCookie are not passed on.
        /// </summary>
        public void AppendCookie(HttpCookie cookie)
        {
            _response.AppendCookie(new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain));
        }

        /// <summary>
        /// Clear does nothing, so headers and body already written are kept.
        /// </summary>
        public void Clear()
        {
        }

        public int StatusCode
        {
            get { return _response.StatusCode; }
            set { _response.StatusCode = value; }
        }

        public string StatusDescription
        {
            get { return _response.StatusDescription; }
            set { _response.StatusDescription = value; }
        }

        public bool TrySkipIisCustomErrors
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public Encoding ContentEncoding
        {
            get { return _response.ContentEncoding; }
            set { _response.ContentEncoding = value; }
        }

        public string ContentType
        {
            get { return _response.ContentType; }
            set { _response.ContentType = value; }
        }

        public long ContentLength64
        {
            get { return _response.ContentLength64; }
            set { _response.ContentLength64 = value; }
        }

        public Stream OutputStream
        {
            get { return _response.OutputStream; }
        }

        public Version ProtocolVersion
        {
            get { return _response.ProtocolVersion; }
            set { _response.ProtocolVersion = value; }
        }

        public delegate void Log();

        public void End()
        {
            try
            {
                _response.Close();
            }
            finally
            {
                // Runs in finally, so the callback fires even when Close throws; that exception
                // still propagates afterwards.
                _log();
            }
        }

        public void Write(string s)
        {
            // A null ContentEncoding makes this throw, so set it before writing; with UTF-8 the
            // string "é" becomes two bytes. ContentLength64 is not updated here.
            var bytes = ContentEncoding.GetBytes(s);
            _response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        public void Flush()
        {
            _response.OutputStream.Flush();
        }

        /// <summary>
        /// Adds a Location header, sets 302 and closes the response at once, without running the
        /// Log callback.
        /// </summary>
        public void Redirect(string url)
        {
            AddHeader("Location", url);
            _response.StatusCode = 302;
            _response.Close();
        }

        /// <summary>
        /// With endResponse false the response stays open, so the caller can still write to it or
        /// end it.
        /// </summary>
        public void Redirect(string url, bool endResponse)
        {
            AddHeader("Location", url);
            _response.StatusCode = 302;
            if (endResponse)
            {
                _response.Close();
            }
        }

        public DateTime ExpiresAbsolute
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }

        }

        public NameValueCollection Headers
        {
            get { return _response.Headers; }
        }

        public bool KeepAlive
        {
            get { return _response.KeepAlive; }
            set { _response.KeepAlive = value; }
        }

        /// <summary>
        /// WebHeaderCollection.Add adds to an existing value of the same name rather than replacing
        /// it.
        /// </summary>
        public void AddHeader(string name, string value)
        {
            _response.Headers.Add(name, value);
        }

        #endregion
    }
}
