/*
 * Adapts System.Web's HttpRequest to IHttpRequest, mostly by passing properties through. It adds
 * endpoints parsed from server variables, a UTC creation time and the client certificate.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web {
    public class HttpRequestWrap : IHttpRequest {
        private HttpRequest m_request;

        public HttpRequestWrap(HttpRequest request) {
            m_request = request;
        }

        public Uri Url {
            get { return m_request.Url; }
        }

        public Uri UrlReferrer {
            get { return m_request.UrlReferrer; }
        }

        public NameValueCollection Form {
            get { return m_request.Form; }
        }

        public HttpCookieCollection Cookies {
            get { return m_request.Cookies; }
        }

        public NameValueCollection QueryString {
            get { return m_request.QueryString; }
        }

        public string HttpMethod {
            get { return m_request.HttpMethod; }
        }

        public NameValueCollection ServerVariables {
            get { return m_request.ServerVariables; }
        }

        public string UserHostAddress {
            get { return m_request.UserHostAddress; }
        }

        public NameValueCollection Headers {
            get { return m_request.Headers; }
        }

        public string UserAgent {
            get { return m_request.UserAgent; }
        }

        public string RawUrl {
            get { return m_request.RawUrl; }
        }

        public bool IsSecureConnection {
            get { return m_request.IsSecureConnection; }
        }

        public IPEndPoint LocalEndPoint {
            get { return EndPoint("LOCAL_ADDR", "SERVER_PORT"); }
        }

        public IPEndPoint RemoteEndPoint {
            get { return EndPoint("REMOTE_ADDR", "REMOTE_PORT"); }
        }

        public DateTime Created {
            // The request timestamp is local time and is converted to UTC here.
            get { return m_request.RequestContext.HttpContext.Timestamp.ToUniversalTime(); }
        }

        /// <summary>
        /// Returns null when the address variable is missing or cannot be parsed. A missing or
        /// unparsable port becomes 0, because int.TryParse leaves zero in its out value. A port
        /// outside 0 to 65535 makes the IPEndPoint constructor throw.
        /// </summary>
        private IPEndPoint EndPoint(string addressVariable, string portVariable) {
            IPAddress address;
            int port;
            if (!IPAddress.TryParse(m_request.ServerVariables[addressVariable], out address))
                return null;
            int.TryParse(m_request.ServerVariables[portVariable], out port);
            return new IPEndPoint(address, port);
        }

        /// <summary>
        /// Throws SecurityException when the client sent no certificate. Otherwise it builds a new
        /// X509Certificate2 from the certificate's raw bytes on each access.
        /// </summary>
        public X509Certificate2 X509Certificate2 {
            get {
                HttpClientCertificate certificate = m_request.ClientCertificate;
                if (!certificate.IsPresent)
                    throw new System.Security.SecurityException("Certificate is missing!");
                return new X509Certificate2(certificate.Certificate);
            }
        }
    }
}
