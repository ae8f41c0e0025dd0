/*
 * Runs after session state is acquired and signs a user in from an "artifact" request parameter.
 * For the app name "desktopweb", the artifact is resolved through ArtifactService into a user ID,
 * and an ExecutionContext with no roles is stored in the session. A "logout=true" parameter
 * abandons the session and completes the request.
 */
using System;
using System.Web;
using System.Security.Principal;
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Web
{
    public class HttpArtefactModule : IHttpModule
	{
        public HttpArtefactModule()
		{}
        
        public void Init(HttpApplication application)
		{
			// PostAcquireRequestState is used because the session is loaded by that point.
			application.PostAcquireRequestState += new System.EventHandler(application_PostAcquireRequestState);
		}

        private void application_PostAcquireRequestState(object sender, System.EventArgs e)
		{
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
			
            // Requests without a session, such as handlers that do not use session state, pass
            // through untouched.
            if (context.Session != null)
            {
                // Request[...] searches the query string, form, cookies and server variables.
                string currentApp = context.Request["app"] != null ? context.Request["app"] : string.Empty;
                string artifact = context.Request["artifact"];
                string domain = context.Request["domain"];

                if (artifact != null && artifact.Length > 0)
                {
                    ExecutionContext user = null;

                    if(this.VerifyArtefact(app, currentApp, domain, artifact, ref user))
                    {
                        ExecutionContext sessionUser = (ExecutionContext)context.Session["PRIVITIA.ExecutionContext"];
                        // If the same user name is already in the session, the session is kept.
                        // Otherwise every entry is cleared first so no data carries over from
                        // another user.
                        if (sessionUser == null || sessionUser.CurrentPrincipal.Identity.Name != user.CurrentPrincipal.Identity.Name)
                        {
                            context.Session.RemoveAll();
                            context.Session["PRIVITIA.ExecutionContext"] = user;
                        }
                    }
                }

                bool logout;
                // bool.TryParse accepts "true" in any case, but "1" or "yes" does not log out.
                if (context.Request["logout"] != null && context.Request["logout"].Length > 0 && bool.TryParse(context.Request["logout"], out logout) && logout)
                {
                    context.Session.Abandon();
                    // CompleteRequest skips the remaining pipeline stages and goes straight to
                    // EndRequest.
                    app.CompleteRequest();
                }
            }
        }

        private bool VerifyArtefact(HttpApplication application, string appName, string domain, string artefact, ref ExecutionContext sessionUser)
        {
            HttpContext context = application.Context;

            // The comparison is case-sensitive, and every other app name returns false, leaving
            // sessionUser null.
            if (appName == "desktopweb")
            {
                GenericConfigurationDomain configurationDomain = new GenericConfigurationDomain(domain);

                // The artifact's "UserId" property becomes the identity name.
                string user = new ServiceModel.ArtifactService(domain).ResolveArtifact(artefact).Properties["UserId"];
                string[] roles = new string[0];
                // The context uses the domain from the request and the current thread's cultures.
                sessionUser = new ExecutionContext(configurationDomain,
                                                   new GenericPrincipal(new GenericIdentity(user), roles),
                                                   CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);

                return true;
            }
            else
            {
                return false;
            }
        }
		
		/// <summary>
		///		Dispose of the object
		/// </summary>
		public void Dispose()
		{
		}
    }
}
