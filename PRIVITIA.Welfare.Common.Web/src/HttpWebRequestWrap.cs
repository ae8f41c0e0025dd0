/*
 * Wraps an outgoing HttpWebRequest behind IHttpWebRequest, so HTTP calls can be built and sent
 * without the concrete type. Properties forward directly. The four methods that obtain a request
 * stream or a response, in synchronous and Begin/End form, turn a WebException into an
 * HttpWebException. That exception carries the status and, when the server answered, a wrapped
 * response. Successful responses also come back as HttpWebResponseWrap, so callers deal only with
 * the interfaces.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using PRIVITIA.Welfare.Common.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public class HttpWebRequestWrap : IHttpWebRequest
    {
        private readonly HttpWebRequest _request;

        /// <summary>
        /// The wrapper adds no state; a null request fails on the first member used.
        /// </summary>
        public HttpWebRequestWrap(HttpWebRequest request)
        {
            _request = request;
        }

        #region IHttpWebRequest Members

        public string Accept
        {
            get { return _request.Accept; }
            set { _request.Accept = value; }
        }

        /// <summary>
        /// Address can differ from RequestUri after redirects are followed, because HttpWebRequest
        /// updates it to the final address.
        /// </summary>
        public Uri Address
        {
            get { return _request.Address; }
        }

        public bool AllowWriteStreamBuffering
        {
            get { return _request.AllowWriteStreamBuffering; }
            set { _request.AllowWriteStreamBuffering = value; }
        }

        public X509CertificateCollection ClientCertificates
        {
            get { return _request.ClientCertificates; }
            set { _request.ClientCertificates = value; }
        }

        public string Connection
        {
            get { return _request.Connection; }
            set { _request.Connection = value; }
        }

        public string ConnectionGroupName
        {
            get { return _request.ConnectionGroupName; }
            set { _request.ConnectionGroupName = value; }
        }

        /// <summary>
        /// Set this before the request stream is obtained; HttpWebRequest refuses changes once
        /// sending has started.
        /// </summary>
        public long ContentLength
        {
            get { return _request.ContentLength; }
            set { _request.ContentLength = value; }
        }

        public string ContentType
        {
            get { return _request.ContentType; }
            set { _request.ContentType = value; }
        }

        public string Expect
        {
            get { return _request.Expect; }
            set { _request.Expect = value; }
        }

        public WebHeaderCollection Headers
        {
            get { return _request.Headers; }
            set { _request.Headers = value; }
        }

        public bool KeepAlive
        {
            get { return _request.KeepAlive; }
            set { _request.KeepAlive = value; }
        }

        public string MediaType
        {
            get { return _request.MediaType; }
            set { _request.MediaType = value; }
        }

        public string Method
        {
            get { return _request.Method; }
            set { _request.Method = value; }
        }

        public Version ProtocolVersion
        {
            get { return _request.ProtocolVersion; }
            set { _request.ProtocolVersion = value; }
        }

        public int ReadWriteTimeout
        {
            get { return _request.ReadWriteTimeout; }
            set { _request.ReadWriteTimeout = value; }
        }

        public string Referer
        {
            get { return _request.Referer; }
            set { _request.Referer = value; }
        }

        public Uri RequestUri
        {
            get { return _request.RequestUri; }
        }

        public bool SendChunked
        {
            get { return _request.SendChunked; }
            set { _request.SendChunked = value; }
        }

        public int Timeout
        {
            get { return _request.Timeout; }
            set { _request.Timeout = value; }
        }

        public string TransferEncoding
        {
            get { return _request.TransferEncoding; }
            set { _request.TransferEncoding = value; }
        }

        public string UserAgent
        {
            get { return _request.UserAgent; }
            set { _request.UserAgent = value; }
        }

        public void Abort()
        {
            _request.Abort();
        }

        /// <summary>
        /// Begin methods pass straight through. Errors from the asynchronous work appear only when
        /// the matching End method here is called, where they are translated.
        /// </summary>
        public IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            return _request.BeginGetResponse(callback, state);
        }

        public IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
        {
            return _request.BeginGetRequestStream(callback, state);
        }

        /// <summary>
        /// Only WebException is translated; other exception types propagate unchanged.
        /// </summary>
        public Stream EndGetRequestStream(IAsyncResult asyncResult)
        {
            try
            {
                return _request.EndGetRequestStream(asyncResult);
            }
            catch (WebException webException)
            {
                throw CreateHttpWebException(webException);
            }
        }

        public IHttpWebResponse EndGetResponse(IAsyncResult asyncResult)
        {
            try
            {
                // The cast expects an HTTP or HTTPS response; any other WebResponse type throws
                // InvalidCastException.
                return new HttpWebResponseWrap((HttpWebResponse) _request.EndGetResponse(asyncResult));
            }
            catch (WebException webException)
            {
                throw CreateHttpWebException(webException);
            }
        }


        public Stream GetRequestStream()
        {
            try
            {
                return _request.GetRequestStream();
            }
            catch (WebException webException)
            {
                throw CreateHttpWebException(webException);
            }
        }

        /// <summary>
        /// HttpWebRequest reports non-success codes such as 404 as a WebException. They leave this
        /// method as an HttpWebException whose response can still be read.
        /// </summary>
        public IHttpWebResponse GetResponse()
        {
            try
            {
                return new HttpWebResponseWrap((HttpWebResponse) _request.GetResponse());
            }
            catch (WebException webException)
            {
                throw CreateHttpWebException(webException);
            }
        }

        #endregion IHttpWebRequest Members

        /// <summary>
        /// Keeps the original message, inner exception and WebExceptionStatus. A timeout with no
        /// reply gives Status Timeout and a null response; a 500 reply gives Status ProtocolError
        /// and a wrapped response with StatusCode 500.
        /// </summary>
        private static Exception CreateHttpWebException(WebException webException)
        {
            if (webException.Response == null)
            {
                return new HttpWebException(webException.Message, webException.InnerException, webException.Status, null);
            }

            // The wrapped error response holds the connection, so the caller should close it after
            // reading it.
            var webResponse = new HttpWebResponseWrap((HttpWebResponse)webException.Response);
            return new HttpWebException(webException.Message, webException.InnerException, webException.Status, webResponse);
        }
    }
}
