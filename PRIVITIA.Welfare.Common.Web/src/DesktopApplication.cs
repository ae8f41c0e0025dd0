/*
 * Serves as a base HttpApplication that hooks the Error and PreRequestHandlerExecute events. The
 * user's ExecutionContext is looked up first in the request Items and then in the session. The
 * error handler reads a heading text from configuration for that context's domain and passes the
 * innermost exception to ErrorPage. ShowDesktopErrorPage reads a per-application setting from
 * domain configuration and falls back to appSettings.
 */
using System;
using System.Web;
using System.Web.SessionState;
using PRIVITIA.Welfare.Common.Configuration;


namespace PRIVITIA.Welfare.Common.Web
{
    public class DesktopApplication : HttpApplication
    {
        #region Constructors

        public DesktopApplication() : base()
        {
            // The handlers are attached once for each HttpApplication instance that ASP.NET
            // creates.
            Error += new EventHandler(DesktopApplication_Error);
            PreRequestHandlerExecute += new EventHandler(DesktopApplication_PreRequestHandlerExecute);
        }

        /// <summary>
        /// The applicationKey argument is ignored, because the key always comes from
        /// ConfigurationManager.
        /// </summary>
        [Obsolete("Please use DesktopApplication() instead")]
        public DesktopApplication(string applicationKey) : this()
        {
        }
        #endregion

        #region Properties

        public static string ApplicationKey
        {
            get
            {
                return ConfigurationManager.ApplicationKey;
            }
        }

        /// <summary>
        /// This checks the same two locations as ExecutionContext but guards against a null
        /// HttpContext or Session, so it returns false instead of throwing.
        /// </summary>
        private bool HasExecutionContext
        {
            get
            {
                if (HttpContext.Current != null &&
                    (HttpContext.Current.Items["PRIVITIA.Welfare.UserContext"] != null ||
                     (HttpContext.Current.Session != null &&
                      HttpContext.Current.Session["PRIVITIA.ExecutionContext"] != null)))
                {
                    return true;
                }
                else
                    return false;
            }
        }

        protected ExecutionContext ExecutionContext
        {
            get
            {
                // A value of another type stored under either key would throw
                // InvalidCastException.
                ExecutionContext userContext = (ExecutionContext)Context.Items["PRIVITIA.Welfare.UserContext"];
                if (userContext == null)
                {
                    userContext = (ExecutionContext)Session["PRIVITIA.ExecutionContext"];
                    if (userContext == null)
                    {
                        // The exception is thrown only when neither the request Items nor the
                        // session hold a context.
                        throw new ApplicationException("ExecutionContext missing from current HttpContext");
                    }
                }
                return userContext;
            }
        }

        public bool ShowDesktopErrorPage
        {
            get
            {
                // Domain configuration is consulted only when it is initialized and ApplicationKey
                // is non-empty. For example, with key "Portal" the setting read is
                // "Portal.ShowDesktopErrorPage".
                if (ConfigurationManager.IsInitialized && ApplicationKey.Length > 0)
                {
                    IConfigurationDomain domain = ConfigurationManager.SystemDomain;
                    // The user's current domain overrides the system domain whenever a context
                    // exists.
                    if (HasExecutionContext)
                        domain = ExecutionContext.CurrentDomain;

                    ConfigurationReader reader = ConfigurationManager.GetReader(domain);
                    // If the key is absent, control falls through to appSettings. There, only a
                    // case-insensitive "true" gives true, and a missing entry gives false.
                    if (reader.ContainsKey(DesktopApplication.ApplicationKey + ".ShowDesktopErrorPage"))
                        return reader.ReadBool(DesktopApplication.ApplicationKey + ".ShowDesktopErrorPage");
                }

                // default to appsettings value
                return System.Configuration.ConfigurationManager.AppSettings["ShowDesktopErrorPage"] != null &&
                       String.Compare(System.Configuration.ConfigurationManager.AppSettings["ShowDesktopErrorPage"], "true", true) == 0;
            }
        }
        #endregion

        #region Methods
        private void DesktopApplication_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            // Any path containing "Desktop" skips the rest of this handler. The match is
            // case-sensitive.
            if (HttpContext.Current.Request.Path.Contains("Desktop")) return;

            if (HttpContext.Current.Session != null)
            {
                // The field is static, so it is filled once from the domain of the first request
                // that has a context and is shared by every later request.
                if (String.IsNullOrEmpty(s_webDesktopURI) && HasExecutionContext)
                {
                    ConfigurationReader reader = ConfigurationManager.GetReader(this.ExecutionContext.DomainId);
                    s_webDesktopURI = reader.ReadString("Common.Web.Applications.DesktopWeb.RootUrl");
                }

                // A non-empty RelativeUrl in the query string is kept in the session. An empty one
                // leaves any earlier value in place.
                string relativeUrl = HttpContext.Current.Request.QueryString["RelativeUrl"];
                if (!string.IsNullOrEmpty(relativeUrl))
                {
                    HttpContext.Current.Session["PRIVITIA.RelativeUrl"] = relativeUrl;
                }
            }
        }

        protected virtual void DesktopApplication_Error(object sender, EventArgs e)
        {
            string errorMessage = string.Empty;
            Exception lastError = null;
            if (Server.GetLastError() != null)
            {
                // GetBaseException returns the innermost exception, not the wrapper raised by the
                // page.
                lastError = Server.GetLastError().GetBaseException();
            }

            // Reading ExecutionContext throws when no user context exists. The catch then leaves
            // the heading empty so that the error page is still produced.
            try
            {
                ConfigurationReader reader = ConfigurationManager.GetReader(this.ExecutionContext.DomainId);
                errorMessage = reader.ReadHtml("Common.Web.ErrorHeadingText");
            }
            catch
            {
                errorMessage = "";
            }

            if (lastError == null)
            {
                // ErrorPage still runs with a null exception and a fixed message.
                ErrorPage.ReturnError(null, @"GetLastError() is null", errorMessage);
                return;
            }
            ErrorPage.ReturnError(lastError, lastError.Message.ToString(), errorMessage);
        }

        #endregion

        #region Variables
        private static string s_webDesktopURI = string.Empty;
        #endregion
    }
}
