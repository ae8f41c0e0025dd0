/*
 * Defines an application abstraction and a wrapper over HttpApplication that forwards BeginRequest
 * subscriptions, the request context and CompleteRequest.
 */
using System;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web
{
    public interface IHttpApplication
    {
        event EventHandler BeginRequest;

        IHttpContext Context { get; }
        void CompleteRequest();
    }
    public class HttpApplicationWrap : IHttpApplication
    {
        private EventHandler m_beginRequest;
        private System.Web.HttpApplication m_application;
        
        public HttpApplicationWrap(System.Web.HttpApplication app)
        {
            m_application = app;
        }
        event EventHandler IHttpApplication.BeginRequest
        {
            add
            {
                // Handlers collect in a private delegate; the wrapper's OnBeginRequest is removed
                // before being added, so the real application holds at most one subscription from
                // this wrapper however many handlers are added.
                m_beginRequest += value;
                // The event must be double wrapped
                m_application.BeginRequest -= OnBeginRequest;
                m_application.BeginRequest += OnBeginRequest;
            }
            remove
            {
                m_beginRequest -= value;
                // The real subscription is dropped only when the last handler is removed.
                if (m_beginRequest == null)
                    m_application.BeginRequest -= OnBeginRequest;
            }
        }
        private void OnBeginRequest(Object sender, EventArgs e)
        {
            if (m_beginRequest != null)
            {
                try
                {
                    m_beginRequest.Invoke(sender, e);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        public IHttpContext Context
        {
            // Each access returns a new HttpContextWrap around the application's current context.
            get { return new HttpContextWrap(m_application.Context); }
        }

        public void CompleteRequest()
        {
            m_application.CompleteRequest();
        }
    }
}
