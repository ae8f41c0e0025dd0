using System;
using System.Collections.Specialized;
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
