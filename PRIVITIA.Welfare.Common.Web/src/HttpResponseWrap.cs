/*
 * Adapts System.Web's HttpResponse to IHttpResponse so calling code can work against an interface.
 * Its members forward to the wrapped response, and Cache wraps its cache policy.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web {
    public class HttpResponseWrap : IHttpResponse {

        private HttpResponse m_response;

        public HttpResponseWrap(HttpResponse response) {
            m_response = response;
        }

        public IHttpCachePolicy Cache {
            // A new HttpCachePolicyWrap is created on every access, all over the same underlying
            // policy.
            get { return new HttpCachePolicyWrap(m_response.Cache); }
        }

        public HttpCookieCollection Cookies {
            get { return m_response.Cookies; }
        }

        public void AppendCookie(HttpCookie cookie) {
            m_response.AppendCookie(cookie);
        }

        public void Clear() {
            
        }

        public Encoding ContentEncoding {
            get {
                return m_response.ContentEncoding;
            }
            set {
                m_response.ContentEncoding = value;
            }
        }

        public string ContentType {
            get {
                return m_response.ContentType;
            }
            set {
                m_response.ContentType = value;
            }
        }

        public Stream OutputStream {
            get {
                return m_response.OutputStream;
            }
        }

        public void End() {
            // HttpResponse.End stops the request by throwing ThreadAbortException, so code after
            // this call does not run in a normal ASP.NET request.
            m_response.End();
        }

        public void Write(string s) {
            m_response.Write(s);
        }

        public void Flush() {
            m_response.Flush();
        }

        public void Redirect(string url) {
            // Ends the response like Redirect(url, true), so the same ThreadAbortException
            // behaviour applies.
            m_response.Redirect(url);
        }

        public DateTime ExpiresAbsolute {
            get { return m_response.ExpiresAbsolute; }
            set { m_response.ExpiresAbsolute = value; }
        }

        public void AddHeader(string name, string value) {
            m_response.AddHeader(name,value);
        }

        public void Redirect(string url, bool endResponse) {
            // Passing false lets the request keep running after the redirect is set.
            m_response.Redirect(url, endResponse);
        }

        public int StatusCode {
            get { return m_response.StatusCode; }
            set { m_response.StatusCode = value; }
        }

        public NameValueCollection Headers {
            get { return m_response.Headers; }
        }

        public string StatusDescription {
            get { return m_response.StatusDescription; }
            set { m_response.StatusDescription = value; }
        }
    }
}
