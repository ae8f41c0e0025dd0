using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIVITIA.Welfare.Common.Web
{
    #region interface
    public interface IHttpContext
    {
        DateTime Timestamp { get; }
        void RewritePath(string path);
        IHttpServerUtility Server { get; }
        IHttpRequest Request { get; }
        IHttpResponse Response { get; }
        IDictionary Items { get; }
        IHttpApplication ApplicationInstance { get; }
        void RewritePath(string path, bool rebaseClientPath);
    }
    #endregion
    #region object instantiation
    /// <summary>
    /// Wrap the context to let the unittests execute in a predictable way without needing the aspnet_wp.
    /// This obviously creates some risk as updating the aspnet_wp will potentially cause a problem.
    /// But overall the benefit of this kind of support triumphs.
    /// This class / interface can serve various purposes - just pick out from the references in the rest of the code.
    /// </summary>
    public class HttpContextWrap : IHttpContext
    {
        private System.Web.HttpContext m_context;
        public HttpContextWrap(System.Web.HttpContext context)
        {
            m_context = context;
        }
        public IHttpRequest Request
        {
            get { return new HttpRequestWrap(m_context.Request); }
        }
        #region IHttpContext Members

        public IHttpApplication ApplicationInstance
        {
            get { return new HttpApplicationWrap(m_context.ApplicationInstance); }
        }

        public System.Collections.IDictionary Items
        {
            get { return m_context.Items; }
        }

        public IHttpResponse Response
        {
            get { return new HttpResponseWrap(m_context.Response); }
        }

        public IHttpServerUtility Server
        {
            get { return new HttpServerUtilityWrap(m_context.Server); }
        }

        public DateTime Timestamp
        {
            get { return m_context.Timestamp; }
        }

        public void RewritePath(string path)
        {
            m_context.RewritePath(path);
        }

        public void RewritePath(string path, bool rebaseClientPath)
        {
            m_context.RewritePath(path, rebaseClientPath);
        }
        #endregion
    }
    #endregion
}
