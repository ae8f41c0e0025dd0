/*
 * Presents a System.Net listener request through the IHttpRequest interface used by hosted code.
 * Most members read straight from the listener request. Cookies are converted once into an ASP.NET
 * HttpCookieCollection, and server variables live in a local collection that starts empty. The
 * creation time is either supplied by the caller or taken at construction.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class HttpListenerRequestWrap : IHttpRequest
    {
        private readonly System.Net.HttpListenerRequest _request;
        private readonly DateTime _created;
        private NameValueCollection _serverVariables;
        private HttpCookieCollection _cookieCollection;

        public HttpListenerRequestWrap(System.Net.HttpListenerRequest request)
            : this(request, DateTime.UtcNow)
        {
        }

        /// <summary>
        /// The logging context passes in the time it accepted the request, so Created matches that
        /// context's Timestamp.
        /// </summary>
        public HttpListenerRequestWrap(System.Net.HttpListenerRequest request, DateTime created)
        {
            _created = created;
            _request = request;
            // Server variables start empty because the listener has none to copy. Values callers
            // add are kept and returned on later reads.
            _serverVariables = new NameValueCollection();
        }

        #region IHttpRequest Members

        public Uri Url
        {
            get { return _request.Url; }
        }

        public Uri UrlReferrer
        {
            get { return _request.UrlReferrer; }
        }

        public DateTime Created
        {
            get { return _created; }
        }

        public HttpCookieCollection Cookies
        {
            get
            {
                // Built on first read and cached. Each listener cookie is copied by name and value
                // only, so its path, domain, expiry and secure flag are dropped.
                if (_cookieCollection == null)
                {
                    _cookieCollection = new HttpCookieCollection();
                    foreach (Cookie cookie in _request.Cookies)
                    {
                        _cookieCollection.Add(new HttpCookie(cookie.Name, cookie.Value));
                    }
                }
                return _cookieCollection;
            }
        }

        /// <summary>
        /// Reading Form throws, so body content is available only through InputStream.
        /// </summary>
        public NameValueCollection Form
        {
            get { throw new NotImplementedException(); }
        }

        public NameValueCollection QueryString
        {
            get { return _request.QueryString; }
        }

        public string RawUrl
        {
            get { return _request.RawUrl; }
        }

        public NameValueCollection ServerVariables
        {
            get
            {
                if (_serverVariables == null)
                {
                    _serverVariables = new NameValueCollection();
                }

                return _serverVariables;
            }
        }

        public long ContentLength64
        {
            get { return _request.ContentLength64; }
        }

        public NameValueCollection Headers
        {
            get { return _request.Headers; }
        }

        public string HttpMethod
        {
            get { return _request.HttpMethod; }
        }

        public string UserHostAddress
        {
            get { return _request.UserHostAddress; }
        }

        /// <summary>
        /// GetClientCertificate is called on every read; it returns null when the client sent no
        /// certificate.
        /// </summary>
        public X509Certificate2 X509Certificate2
        {
            get { return _request.GetClientCertificate(); }
        }

        public Stream InputStream
        {
            get { return _request.InputStream; }
        }

        public string ContentType
        {
            get { return _request.ContentType; }
        }

        public Encoding ContentEncoding
        {
            get { return _request.ContentEncoding; }
        }

        public Version ProtocolVersion
        {
            get { return _request.ProtocolVersion; }
        }

        public bool KeepAlive
        {
            get { return _request.KeepAlive; }
        }

        public bool IsSecureConnection
        {
            get { return _request.IsSecureConnection; }
        }

        public IPEndPoint LocalEndPoint
        {
            get { return _request.LocalEndPoint; }
        }

        public IPEndPoint RemoteEndPoint
        {
            get { return _request.RemoteEndPoint; }
        }

        public string UserAgent
        {
            get { return _request.UserAgent; }
        }

        #endregion
    }
}
