/*
 * Base server control that gives derived controls the current execution context, the configuration
 * domain that context selects, this application's configuration item, and per-session user
 * settings. ExecutionContext is looked up first in the request's Items and then in session state.
 * CurrentConfiguration and ApplicationConfiguration both depend on it, and so does
 * UserContextSettings when its session entry is empty, so they throw the same exception when no
 * context is stored.
 */
using System;
using System.Web;

using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web
{
    public class BaseControl : System.Web.UI.Control
    {
        private UserContextSettings m_userContextSettings;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        public ConfigurationDomain CurrentConfiguration
        {
            get { return ConfigurationManager.GetDomain(ExecutionContext.CurrentDomain); }
        }

        /// <summary>
        /// Provide access to the user context for the current user's session
        /// </summary>
        public ExecutionContext ExecutionContext
        {
            get
            {
                // The request-scoped entry is checked before the session entry and uses a
                // different key, so a context placed in Items for this request takes priority over
                // the one held in the session.
                ExecutionContext ec = (ExecutionContext)this.Context.Items["PRIVITIA.Welfare.UserContext"];
                if (ec == null)
                {
                    // Because this fallback goes through Page, it needs the control to sit on a
                    // page with session state available.
                    ec = (ExecutionContext)this.Page.Session["PRIVITIA.ExecutionContext"];
                }
                if (ec == null)
                {
                    throw new ApplicationException("PRIVITIA.ExecutionContext is null");
                }
                return ec;
            }
        }

        public string ApplicationKey
        {
            get { return ConfigurationManager.ApplicationKey; }
        }

        public ConfigurationItem ApplicationConfiguration
        {
            get
            {
                // Looks up this application's entry by ApplicationKey in the reader of the domain
                // chosen by the current execution context.
                return CurrentConfiguration.GetReader()[ApplicationKey];
            }
        }

        public UserContextSettings UserContextSettings
        {
            get
            {
                // Settings are loaded once per session and then served from the session; the field
                // only keeps the last loaded copy and is never read back.
                if (this.Page.Session[UserContextSettings.Key] != null)
                {
                    return (UserContextSettings)this.Page.Session[UserContextSettings.Key];
                }

                m_userContextSettings = UserContextSettings.Load(ExecutionContext);
                this.Page.Session[UserContextSettings.Key] = m_userContextSettings;
                return m_userContextSettings;
            }
        }

        [Obsolete("Please use the PRIVITIA.Welfare.Common.Web.Controls.PdfGenerator instead")]
        public void GeneratePdfFromControl(System.Web.UI.Control controlToGeneratePdfFrom, string fileName)
        {
            // Always throws, whatever the arguments.
            throw new NotSupportedException("Please use the PRIVITIA.Welfare.Common.Web.Controls.PdfGenerator instead");
        }
    }
}
