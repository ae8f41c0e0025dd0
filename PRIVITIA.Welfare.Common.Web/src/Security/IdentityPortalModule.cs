/*
 * Wraps IdentityPortalModuleHandler as an ASP.NET module. Init wraps the application and connects
 * the handler's logout event to LogoutDispatch, while Dispose and PerformDiagnostics pass straight
 * through. IdentityPortalToken is a serializable record of a person id, actor, authentication
 * type, and creation and last-request times.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using System.Reflection;
using System.Web.Security;
using System.Security.Principal;
using System.Runtime.Serialization.Formatters.Binary;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class IdentityPortalModule : IHttpModule, IHasDiagnostics
    {
        public delegate void LogoutEventHandler(object sender, EventArgs args);
        IdentityPortalModuleHandler m_handler = new IdentityPortalModuleHandler(new HttpModuleHelper("IdentityPortalModule"), new IDPResolverProvider());

        public event LogoutEventHandler Logout;

        public void Dispose()
        {
            m_handler.Dispose();
        }

        public void Init(HttpApplication httpApp)
        {
            HttpApplicationWrap wrap = new HttpApplicationWrap(httpApp);
            m_handler.Logout += new IdentityPortalModule.LogoutEventHandler(LogoutDispatch); 
            m_handler.Init(wrap);
        }

        /// <summary>
        /// Logout is relayed to subscribers with this module as the sender, and their exceptions
        /// are logged. Only when nobody has subscribed does the handler's own DoLogOut run, so any
        /// subscriber replaces the default logout entirely.
        /// </summary>
        private void LogoutDispatch(object sender, EventArgs e)
        {
            if (Logout != null)
            {
                try
                {
                    Logout(this, new EventArgs());
                }
                catch (Exception ex)
                {
                    SecurityLog log = new SecurityLog("IDP Module", string.Empty);
                    log.ReportError(ex.Message, ex);
                }
            }
            else
            {
                m_handler.DoLogOut();         
            }
        }

        public void PerformDiagnostics(DiagnosticsResult result)
        {
            m_handler.PerformDiagnostics(result);
        }
    }

    [Serializable()]
    public class IdentityPortalToken
    {
        /// <summary>
        /// Both times default to local DateTime.Now when the token is constructed, so a new token
        /// reads as created and last used at the same moment.
        /// </summary>
        public DateTime CreatedTime = System.DateTime.Now;
        public DateTime LastRequestTime = System.DateTime.Now;
        public string PersonId = string.Empty; 
        public string Actor = string.Empty; 
        public string AuthenticationType = string.Empty;
    }

}
