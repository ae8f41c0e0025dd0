/*
 * Base page that gives derived pages the current execution context, the configuration domain it
 * selects, and this application's configuration item from that domain. The context comes from the
 * request's Items first and from the page's session second. The configuration members read it as
 * well, so they fail in the same way when neither source holds one.
 */
using System;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Web
{
    public class BasePage : System.Web.UI.Page
    {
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
                ExecutionContext ec = (ExecutionContext)this.Context.Items["PRIVITIA.Welfare.UserContext"];
                if (ec == null)
                {
                    // Unlike the control classes, the page reads its own Session directly.
                    ec = (ExecutionContext)this.Session["PRIVITIA.ExecutionContext"];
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
                return CurrentConfiguration.GetReader()[ApplicationKey];
            }
        }
    }
}
