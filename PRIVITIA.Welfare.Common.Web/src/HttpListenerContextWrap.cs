/*
 * Wraps an already accepted listener context as IHttpContext, with no request logging. The
 * timestamp is taken at construction. Request and Response are created on first access and then
 * reused, so every caller sees the same wrapper objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace PRIVITIA.Welfare.Common.Web
{
    public class HttpListenerContextWrap : IHttpContext
    {
        private readonly System.Net.HttpListenerContext _context;
        private readonly DateTime _timestamp;
        private IHttpRequest _request;
        private IHttpResponse _response;

        public HttpListenerContextWrap(System.Net.HttpListenerContext context)
        {
            _context = context;
            // The request wrapper takes its own creation time when it is first read, so Timestamp
            // and Request.Created can differ.
            _timestamp = DateTime.UtcNow;
        }

        #region IHttpContext Members

        public IHttpApplication ApplicationInstance
        {
            get { throw new NotImplementedException(); }
        }

        public IHttpRequest Request
        {
            get
            {
                if (_request == null)
                {
                    _request = new HttpListenerRequestWrap(_context.Request);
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
                    // The response gets the do-nothing log callback, so End only closes it.
                    _response = new HttpListenerResponseWrap(_context.Response);
                }

                return _response;
            }
        }

        public IDictionary Items
        {
            get { return new Dictionary<string, string>(); }
        }

        public IHttpServerUtility Server
        {
            get { return new NullHttpServerUtility(); }

        }

        public DateTime Timestamp
        {
            get { return _timestamp; }
        }

        public void RewritePath(string path)
        {
        }

        public void RewritePath(string path, bool rebaseClientPath)
        {
        }

        #endregion IHttpContext Members
    }
}
