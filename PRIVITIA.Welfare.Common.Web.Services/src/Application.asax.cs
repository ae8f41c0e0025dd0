/*
 * Hooks into the ASP.NET application, session and request-handler events without acting on any of
 * them, so requests pass through the pipeline unchanged.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace PRIVITIA.Welfare.Common.Web.Services
{
    public class Application : System.Web.HttpApplication
    {
        public Application()
        {
            // The two handler events are subscribed here, once for each application instance
            // ASP.NET creates, while the Application_ and Session_ methods are left to ASP.NET's
            // name-based event binding.
            this.PreRequestHandlerExecute += new System.EventHandler(this.Application_PreRequestHandlerExecute);
            this.PostRequestHandlerExecute += new System.EventHandler(this.Application_PostRequestHandlerExecute);
        }

        void Application_PreRequestHandlerExecute(object sender, System.EventArgs e)
        {
        }

        void Application_PostRequestHandlerExecute(object sender, System.EventArgs e)
        {
        }

        void Application_Start(object sender, System.EventArgs e)
        {
        }

        void Application_End(object sender, System.EventArgs e)
        {
        }

        void Application_Error(object sender, System.EventArgs e)
        {
        }

        void Session_Start(object sender, System.EventArgs e)
        {

        }

        void Session_End(object sender, System.EventArgs e)
        {

        }

    }
}
