/*
 * Adapts a self-hosted listener request to IHttpContext and logs it when configuration enables
 * logging. EndGetContext must run first, because it stores the raw context that Request and
 * Response wrap. When logging is on, Request must then be read before the response ends, because
 * reading it creates the log entry that the response's End callback completes and writes.
 */
using System;
using System.Collections;
using System.Net;

namespace PRIVITIA.Welfare.Common.Web
{
    internal class HttpListenerContext : IHttpContext
    {
        private readonly HttpListener _listener;
        private System.Net.HttpListenerContext _context;
        private DateTime _contextCreated;
        private IHttpRequest _request;
        private RequestLogger.Entry _requestEntry;
        private IHttpResponse _response;

        public HttpListenerContext(HttpListener listener)
        {
            _listener = listener;
        }

        #region IHttpContext Members

        public IHttpApplication ApplicationInstance
        {
            get { throw new NotImplementedException(); }
        }

        public HttpListener Listener
        {
            get { return _listener; }
        }

        /// <summary>
        /// Completes the pending accept through the listener's Raw member. The UTC time taken here
        /// is used both as Timestamp and as the request's Created value.
        /// </summary>
        public System.Net.HttpListenerContext EndGetContext(IAsyncResult result)
        {
            _context = _listener.Raw.EndGetContext(result);
            _contextCreated = DateTime.UtcNow;
            return _context;
        }

        public IHttpRequest Request
        {
            get
            {
                if (_request == null)
                {
                    _request = new HttpListenerRequestWrap(_context.Request, _contextCreated);
                    _requestEntry = RequestLogger.CreateEntry(_request, 200);
                }
                return _request;
            }
        }

        public IHttpResponse Response
        {
            get
            {
                if (_response == null)
                {
                    // TryLogRequest is handed over as the response's Log callback, so it runs
                    // after End closes the response; Redirect closes without calling it.
                    _response = new HttpListenerResponseWrap(_context.Response, TryLogRequest);
                }
                return _response;
            }
        }

        /// <summary>
        /// The logged status starts from the response status, and a privitia_wsb_statuscode header
        /// overrides it: a response sent as 200 with that header set to 502 is logged as 502. A
        /// non-numeric header value makes int.Parse throw before the try block is reached.
        /// </summary>
        private void TryLogRequest()
        {
            if (LogRequest)
            {
                _requestEntry.StatusCode = _response.StatusCode;

                var wsbStatusHeader = _response.Headers["privitia_wsb_statuscode"];
                if (wsbStatusHeader != null)
                {
                    _requestEntry.StatusCode = int.Parse(wsbStatusHeader);
                }

                try
                {
                    RequestLogger.Instance.LogEntry(_requestEntry);
                }
                catch (Exception)
                {
                    // Ignore error.
                }
            }
        }

        /// <summary>
        /// A new empty dictionary is returned on every read, so items stored through it are not
        /// kept.
        /// </summary>
        public IDictionary Items
        {
            get { return new System.Collections.Generic.Dictionary<string, string>(); }
        }

        public IHttpServerUtility Server
        {
            get { return new NullHttpServerUtility(); }
        }

        public DateTime Timestamp
        {
            get { return _contextCreated; }
        }

        public void RewritePath(string path)
        {
        }

        public void RewritePath(string path, bool rebaseClientPath)
        {
        }

        #endregion IHttpContext Members

        private static bool LogRequest
        {
            get
            {
                var configReader = Configuration.ConfigurationManager.SystemDomain.GetReader();
                // Both keys carry the application key as a prefix: with an application key of
                // Billing, Billing.LogRequests and Billing.RequestLogPath are read. Configuration
                // is read again, and the logger opened again, on every call.
                configReader.TryGetBool(string.Format("{0}.LogRequests", Configuration.ConfigurationManager.ApplicationKey),
                    out var logRequests);
                if (logRequests)
                {
                    configReader.TryGetString(string.Format("{0}.RequestLogPath", Configuration.ConfigurationManager.ApplicationKey),
                        out var requestLogPath);
                    if (!string.IsNullOrEmpty(requestLogPath))
                    {
                        RequestLogger.Instance.Open(requestLogPath, true, "PRIVITIA.Welfare.Common.Web.HttpListener");
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
