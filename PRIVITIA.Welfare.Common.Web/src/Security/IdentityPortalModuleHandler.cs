/*
 * Guards each web request with a token obtained from an identity portal. Init hooks
 * OnBeginRequest, which skips service calls, handles the idpaction logout steps, and otherwise
 * looks up a user token cached under the handler's type name plus the session id. A missing or
 * stale token is either resolved from an artifact query value through the resolver and cached with
 * a creation time, or replaced by a redirect to the portal. A usable token is copied into the
 * request items. Portal address, refresh timeout and logout behaviour come from app settings
 * first, then from per-domain configuration, which the diagnostics methods also check domain by
 * domain.
 */
namespace PRIVITIA.Welfare.Common.Web.Security {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web;
    using PRIVITIA.Welfare.Common;
    using PRIVITIA.Welfare.Common.Configuration;
    using PRIVITIA.Welfare.Common.Diagnostics;
    using PRIVITIA.Welfare.Common.ServiceModel;
    using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;

    /// <summary>
    /// Identity Portal Module handler checks if the current security context is valid, if not it will redirect to the Identity portal
    /// </summary>
    public class IdentityPortalModuleHandler : IHasDiagnostics {
        /// <summary>
        /// Invoked when a Logout event took place
        /// </summary>
        public event IdentityPortalModule.LogoutEventHandler Logout;

        /// <summary>
        /// Supplies the current context, session id, domain, application key, cache and logging
        /// used throughout; the cache key is built from its SessionId.
        /// </summary>
        private IHttpModuleHelper m_helper;
        /// <summary>
        /// Turns an artifact returned by the portal into a user token in ResolveToken.
        /// </summary>
        private IResolverProvider m_Resolver;
        /// <summary>
        /// Set only by Init; the logout branches of OnBeginRequest call CompleteRequest on it, so
        /// Init must run before any request arrives.
        /// </summary>
        private IHttpApplication m_Application;

        public IdentityPortalModuleHandler(IHttpModuleHelper helper, IResolverProvider resolver) {
            m_helper = helper;
            m_Resolver = resolver;
        }

        /// <summary>
        /// Check if the Identity Portal is configured
        /// </summary>
        private bool IsIdentityPortalInitialized {
            get {
                // Each check rebuilds IdentityPortalUri from configuration; when no address is
                // found, beginlogout returns early and AuthenticationRedirect sends nothing.
                if (IdentityPortalUri != null) return true;
                return false;   
            }
        }

        /// <summary>
        /// Get the URL of the Identity Portal, if not then return null
        /// </summary>
        private Uri IdentityPortalUri {
            get {
                Uri uri = null;
                // The IdentityPortalUri app setting wins over domain configuration; otherwise the
                // address is read for the helper's current domain under ApplicationKey plus
                // ".IDP.Uri", e.g. key "App1.IDP.Uri" when ApplicationKey is "App1".
                if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["IdentityPortalUri"])) {
                    uri = new Uri(System.Configuration.ConfigurationManager.AppSettings["IdentityPortalUri"]); //Configuration used by the integration test.
                } else {
                    AddressReader reader = (AddressReader)ConfigurationManager.GetReader(this.m_helper.Domain);
                    //Configuration used by the the production/test environment.
                    uri = reader.Read(m_helper.ApplicationKey + ".IDP.Uri");
                }
                return uri;
            }
        }

        /// <summary>
        /// Get the "URI of the Indentity Provider to be used by the Resolver service.  
        /// </summary>
        private Uri ResolverUri {
            get {
                // Read from the helper's current domain under ApplicationKey plus
                // ".IDP.ResolverUri"; the cast requires that domain's reader to be an
                // AddressReader.
                AddressReader reader = (AddressReader)ConfigurationManager.GetReader(this.m_helper.Domain);
                return reader.Read(m_helper.ApplicationKey + ".IDP.ResolverUri");
            }
        }

        /// <summary>
        /// Gets the refresh time out in seconds.
        /// </summary>
        /// <value>The refresh time out in seconds.</value>
        private int RefreshTimeOutInSeconds {
            get {
                //default refresh time out is 20 minutes
                int refreshTimeOut = 1200;
                // The RefreshTimeout app setting takes precedence and must be an integer, since
                // Int32.Parse throws FormatException otherwise; e.g. "600" makes tokens stale
                // after ten minutes. The domain key is consulted only when configuration is
                // initialized and the key exists.
                if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["RefreshTimeout"])) {
                    refreshTimeOut = Int32.Parse(System.Configuration.ConfigurationManager.AppSettings["RefreshTimeout"]);
                } else if (ConfigurationManager.IsInitialized) {
                    ConfigurationReader reader = ConfigurationManager.GetReader(m_helper.Domain);
                    if (reader.ContainsKey(m_helper.ApplicationKey + ".IDP.RefreshTimeout")) {
                        refreshTimeOut = reader.ReadInt(m_helper.ApplicationKey + ".IDP.RefreshTimeout");
                    }
                }
                return refreshTimeOut;
            }
        }

        /// <summary>
        /// Perform verification that the HttpModule requires
        /// 1. Verifies that the IdentityPortal is configured
        /// 2. If run in MultiDomain environment then verifies that all identityportals are configured
        /// </summary>
        /// <remarks>
        /// If result.Succeeded = true then everything went as expected
        /// If result contains one or more warnings, ie. result.Warning.Count > 0
        /// then parts of the verification failed but the system could still start
        /// </remarks>
        /// <param name="result"></param>
        public void PerformDiagnostics(DiagnosticsResult result) {
            // Adds two steps to result, first the portal addresses and then the identity
            // providers; the address list returned by the second call is discarded here.
            this.PerformIdpUri(ref result);
            this.PerformResolverUri(ref result);
        }

        public void PerformIdpUri(ref DiagnosticsResult result) {
            DiagnosticStep step = new DiagnosticStep("IdentityPortalModule");
            step.Description = "IdentityPortal URI";
            result.Steps.Add(step);
            bool failed = false;

            step.Messages.Add("Reading Identity portal URI from MetaService");
            // Walks every configured domain; a single domain without ApplicationKey plus
            // ".IDP.Uri" marks the whole step failed, while an empty domain list leaves it
            // succeeded.
            foreach (ConfigurationDomain domain in ConfigurationManager.ListDomains()) {
                var reader = domain.GetReader();
                if (reader.ContainsKey(m_helper.ApplicationKey + ".IDP.Uri")) {
                    step.Messages.Add("[" + domain.DomainId + "] Identity portal URI=" + reader.ReadString(m_helper.ApplicationKey + ".IDP.Uri"));
                } else {
                    step.Messages.Add("[" + domain.DomainId + "] No Identity poratal URI specified");
                    failed = true;
                }
            }
            step.Succeeded = !failed;
        }

        public List<string> PerformResolverUri(ref DiagnosticsResult result) {
            List<string> resolverURIs = new List<string>();
            DiagnosticStep step = new DiagnosticStep("IdentityPortalModule");
            step.Description = "Resolver URI";
            result.Steps.Add(step);
            bool failed = false;

            step.Messages.Add("Reading Resolver URI from MetaService");
            foreach (ConfigurationDomain domain in ConfigurationManager.ListDomains()) {
                var reader = domain.GetReader();
                // Only a missing provider name fails the step. The address is recorded in the
                // returned list before pinging, and a ping that throws CommonException adds an
                // error message without failing the step; other exceptions leave the method.
                if (reader.ContainsKey("Common.Services.IdentityProvider.Name")) {
                    string idpName = reader.ReadString("Common.Services.IdentityProvider.Name");
                    step.Messages.Add("[" + domain.DomainId + "] Identity Provider=" + idpName);
                    AddressReader idpReader = (AddressReader)ConfigurationManager.GetReader(domain.DomainId);
                    // The provider name selects the address key, e.g. name "Idp1" reads
                    // "Public.Address.Idp1" from that domain's AddressReader.
                    Uri idpURI = idpReader.Read("Public.Address." + idpName);
                    step.Messages.Add("[" + domain.DomainId + "] Identity Provider address = " + idpURI.ToString());
                    resolverURIs.Add(idpURI.ToString());
                    try {
                        Pinger idpPinger = new Pinger();
                        idpPinger.Ping(idpURI);
                        step.Messages.Add("[" + domain.DomainId + "] Successfully Pinged Identity Provider address = " + idpURI.ToString());
                    } catch (CommonException ex) {
                        step.Messages.Add("[" + domain.DomainId + "] Error when Pinging Identity Provider = " + idpURI.ToString() + ", " + ex.Message);
                        continue; //all messages are in the step
                    }
                } else {
                    step.Messages.Add("[" + domain.DomainId + "] No Identity Provider specified");
                    failed = true;
                }
            }
            step.Succeeded = !failed;
            // One address per domain that names a provider, in ListDomains order, including those
            // whose ping failed.
            return resolverURIs;
        }

        public void Dispose() {
        }

        public void Init(IHttpApplication application) {
            // The handler does nothing until this subscription; the stored application is what the
            // logout branches complete.
            application.BeginRequest += this.OnBeginRequest;
            m_Application = application;
        }

        /// <summary>
        /// Method called BeginRequest to check security context
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnBeginRequest(object sender, EventArgs e) {
            IHttpContext context = m_helper.CurrentHttpContext;

            if (HttpModuleBase.IsServiceCall(m_helper.CurrentHttpContext.Request.Url)) {
                return; // No security issue for the Service APIs
            }
            // The key is the runtime type name followed by the session id, e.g. session "abc"
            // gives "IdentityPortalModuleHandlerabc"; the public DoLogOut builds the same key, so
            // both address one cache entry per session.
            StringBuilder key = new StringBuilder(this.GetType().Name);
            key.Append(m_helper.SessionId);

            // A mutable copy of the query string that is forwarded on redirects to the portal;
            // changing it does not alter the incoming request.
            QueryStrings qs = new QueryStrings(context.Request.QueryString.ToString());

            #region idpaction = beginlogout

            if (context.Request.QueryString["idpaction"] == "beginlogout") {
                new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain).ReportDebug("Begin Logout");
                // idpaction is dropped so the portal's logout page does not receive the action
                // that started it.
                qs.Remove("idpaction");
                if (!IsIdentityPortalInitialized) {
                    return;
                }
                // A portal address ending in start.aspx has that page swapped for logout.aspx,
                // e.g. "/idp/start.aspx" becomes "/idp/logout.aspx"; any other address gets
                // "logout.aspx" appended, with a slash added only if missing.
                if (IdentityPortalUri.ToString().EndsWith("start.aspx")) {
                    int index = IdentityPortalUri.ToString().IndexOf("start.aspx");
                    string baseURL = IdentityPortalUri.ToString().Remove(index);
                    if (!baseURL.EndsWith("/")) {
                        baseURL += "/";
                    }
                    context.Response.Redirect(baseURL + "logout.aspx" + qs.ToString());
                } else {
                    string baseURL = IdentityPortalUri.ToString();
                    if (!baseURL.EndsWith("/")) {
                        baseURL += "/";
                    }
                    context.Response.Redirect(baseURL + "logout.aspx" + qs.ToString());
                }
                return;
            }

            #endregion

            #region idpaction = logout

            if (context.Request.QueryString["idpaction"] == "logout") {
                new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain).ReportDebug("Log off");
                // With subscribers, the event replaces the local logout entirely, so a subscriber
                // that needs the cache entry and cookies cleared has to call DoLogOut itself. A
                // SystemException thrown by a subscriber is logged and swallowed so the request
                // still completes.
                if (Logout != null) {
                    try {
                        Logout(this, new EventArgs());
                    } catch (SystemException ex) {
                        new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain).ReportDebug(ex.Message);
                    }
                } else {
                    this.DoLogOut(key.ToString());
                }
                // CompleteRequest skips the rest of the pipeline, so the requested page is not run
                // after logout.
                m_Application.CompleteRequest();
                return;
            }

            #endregion

            #region idpaction = endlogout

            if (context.Request.QueryString["idpaction"] == "endlogout") {
                new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain).ReportDebug("End Log off");

                // endlogout always clears locally and never raises Logout.
                this.DoLogOut(key.ToString());
                m_Application.CompleteRequest();
                return;
            }

            #endregion

            // Token handling is skipped when the request items already carry a PersonId;
            // AddTokenToContext sets that item only for tokens that contain PersonId.
            if (!context.Items.Contains("PRIVITIA.Welfare.UserContext.PersonId")) {
                Dictionary<string, string> userToken;
                //Check if the information is in the cache
                if (!m_helper.TryGetCacheValue(key.ToString(), out userToken) || !this.IsCacheValueValid(userToken, context.Request.HttpMethod)) {
                    if (context.Request.QueryString["artifact"] != null) {
                        //We want to clear the cache value so that we redirect back to Resolver if we need a refresh
                        m_helper.RemoveFromCache(key.ToString());
                        // The resolved token is stamped with timecreated and cached under the
                        // session key, so later requests within the refresh window skip the
                        // resolver. On resolver error id 1, ResolveToken has already redirected
                        // and returns an empty token.
                        userToken = ResolveToken(context.Request.QueryString["artifact"], context, qs);
                        if (userToken.ContainsKey("UserId")) { //We got information back from resolver
                            new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain).ReportDebug("User resolved");
                        }
                        this.UpdateSecurityToken(userToken);
                        m_helper.AddToInfinityCache(key.ToString(), userToken);
                    } else {
                        // idprefresh=true is added only when a stale token exists, which separates
                        // a renewal from a first sign-in with nothing cached.
                        if (userToken != null && !this.IsCacheValueValid(userToken, context.Request.HttpMethod)) {
                            new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain).ReportDebug("Refresh user token == true");
                            qs.Add("idprefresh", "true");
                        }
                        this.AuthenticationRedirect(context, qs);
                    }
                }
                // Any token held at this point, including one just resolved, is exposed to the
                // rest of the request through the context items.
                if (userToken != null) {
                    this.AddTokenToContext(userToken, context);
                }
            }
        }

        /// <summary>
        /// Updates the token with the time it was created.
        /// </summary>
        /// <param name="userToken"></param>
        private void UpdateSecurityToken(Dictionary<string, string> userToken) {
            // Stored in RFC 1123 form ("r"), which IsCacheValueValid parses back; Dictionary.Add
            // throws ArgumentException if the token already has a timecreated entry.
            userToken.Add("timecreated", DateTime.UtcNow.ToString("r"));
        }

        /// <summary>
        /// Resolves the token.
        /// </summary>
        /// <param name="artifact">The artifact.</param>
        /// <param name="context">The context.</param>
        /// <param name="query">The query.</param>
        /// <returns>
        /// returns Dictionary<string, string>
        /// </returns>
        private Dictionary<string, string> ResolveToken(string artifact, IHttpContext context, QueryStrings query) {
            Token result;
            try {
                // Resolution runs against the helper's current domain.
                result = this.m_Resolver.ResolveArtifact(artifact, this.m_helper.Domain);
            } catch (CommonException<ArtifactService> ex) {
                // Error id 1 leads to a fresh portal redirect and an empty token; any other error
                // id from the resolver is rethrown to the caller.
                if (ex.ErrorId != 1) { //Got an error from the resolver service
                    throw;
                } else { //Redirect to refresh user token
                    this.AuthenticationRedirect(context, query);
                    return new Dictionary<string, string>();
                }
            }
            new SecurityLog(this.m_helper.ApplicationKey + "/" + this.m_helper.CurrentModule, this.m_helper.SafeDomain).ReportDebug(string.Format("ResolveToken(Artifact={0})", artifact));
            var userToken = result.Properties;
            // The identity key is added to the resolver's property dictionary under
            // Common.Welfare.IdentityKey; Add throws if that key is already present.
            userToken.Add("Common.Welfare.IdentityKey", result.IdentityKey);
            return userToken;
        }

        /// <summary>
        /// Redirects the authentication.
        /// </summary>
        private void AuthenticationRedirect(IHttpContext context, QueryStrings qs) {
            // Without a configured portal address nothing is sent and the request carries on.
            if (IsIdentityPortalInitialized) {
                StringBuilder IDPrequest = new StringBuilder(IdentityPortalUri.ToString());
                // A portal address not ending in .aspx gets Start.aspx appended, with a slash only
                // when the path lacks one, e.g. "/idp" becomes "/idp/Start.aspx".
                if (!IdentityPortalUri.AbsolutePath.EndsWith(".aspx")) {
                    if (IdentityPortalUri.AbsolutePath.EndsWith("/")) {
                        IDPrequest.Append("Start.aspx");
                    } else {
                        IDPrequest.Append("/Start.aspx");
                    }
                }

                // domain and idptarget are added only when absent, so values already in the
                // incoming query string pass through unchanged.
                if (!qs.ContainsKey("domain")) {
                    qs.Add("domain", m_helper.Domain);
                }

                // idptarget is the request URL up to the first '?', e.g. ".../app/page.aspx?x=1"
                // yields ".../app/page.aspx"; the rest of the query travels in qs itself.
                string[] path = context.Request.Url.ToString().Split('?');
                if (!qs.ContainsKey("idptarget")) {
                    qs.Add("idptarget", path[0]);
                }

                IDPrequest.Append(qs.ToString());

                new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain).ReportDebug(string.Format("AuthenticationRedirect(Uri={0})", IDPrequest.ToString()));
                context.Response.Redirect(IDPrequest.ToString());
            }
        }

        /// <summary>
        /// Writes the token to the current HTTPContext.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="context">The context.</param>
        private void AddTokenToContext(Dictionary<string, string> token, IHttpContext context) {
            // PersonId is optional, but Actor is read with the indexer, so a token without Actor
            // throws KeyNotFoundException; the whole dictionary is also exposed under the
            // Properties item.
            if (token.ContainsKey("PersonId")) {
                context.Items["PRIVITIA.Welfare.UserContext.PersonId"] = token["PersonId"];
            }
            context.Items["PRIVITIA.Welfare.UserContext.Actor"] = token["Actor"];
            context.Items["PRIVITIA.Welfare.UserContext.Properties"] = token;
        }

        /// <summary>
        /// Determines if security information in cached value is still valid.
        /// </summary>
        /// <returns><c>true</c> if the specified user token is valid; otherwise, <c>false</c>.</returns>
        private bool IsCacheValueValid(Dictionary<string, string> userToken, string method) {
            string timecreated = "";
            // A token without timecreated never expires here.
            if (userToken.TryGetValue("timecreated", out timecreated)) {
                var utcnow = DateTime.UtcNow;
                //By default the refresh time out must be greather than 0
                if ((utcnow.Ticks > DateTime.Parse(timecreated).ToUniversalTime().AddSeconds((double)RefreshTimeOutInSeconds).Ticks) && method.Equals("GET", StringComparison.OrdinalIgnoreCase)) {
                    new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain).ReportDebug(string.Format("IsCacheValueValid(TimeCreated={0}) == false", timecreated));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Logs out the current user.
        /// </summary>
        public void DoLogOut() {
            // Rebuilds the same type-name-plus-session-id key as OnBeginRequest, so it clears the
            // current session's entry.
            StringBuilder key = new StringBuilder(this.GetType().Name);
            key.Append(m_helper.SessionId);
            this.DoLogOut(key.ToString());
        }

        /// <summary>
        /// Logs out the user cached under the given key.
        /// </summary>
        /// <param name="key">The cache key.</param>
        private void DoLogOut(string key) {
            //Clear session level cookie
            string clearSessionCookie = "true";
            // ClearSessionCookie defaults to "true"; any other value, compared exactly, leaves the
            // ASP.NET session cookie in place.
            if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ClearSessionCookie"])) {
                clearSessionCookie = System.Configuration.ConfigurationManager.AppSettings["ClearSessionCookie"];
            }
            if (clearSessionCookie == "true") {
                m_helper.CurrentHttpContext.Response.Cookies.Add(new HttpCookie("ASP.NET_SessionId", ""));
            }
            Dictionary<string, string> _token;
            string name = string.Empty;
            // The cached token only supplies the name for the log line; without one the message
            // starts with an empty name.
            bool hasToken = this.m_helper.TryGetCacheValue(key.ToString(), out _token);
            if (hasToken) {
                name = _token.Get("PersonId") + " " + _token.Get("FirstName") + " " + _token.Get("LastName");
            }
            StringBuilder message = new StringBuilder(name);
            message.Append(" disconnects from ");
            message.Append(m_helper.CurrentHttpContext.Request.Url.ToString());
            new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain).ReportDebug(message.ToString());

            // With the entry removed, the next request for this key finds no token and must
            // resolve an artifact or redirect again.
            m_helper.RemoveFromCache(key);
            m_helper.CurrentHttpContext.Response.Cookies.Add(new HttpCookie("IDP", ""));
            // A past expiry date plus the no-store and no-cache headers keep browsers and proxies
            // from reusing the response after logout.
            m_helper.CurrentHttpContext.Response.ExpiresAbsolute = new DateTime(1980, 1, 1);
            m_helper.CurrentHttpContext.Response.AddHeader("cache-control", "no-store, must-revalidate, private");
            m_helper.CurrentHttpContext.Response.AddHeader("Pragma", "no-cache");
        }

    }
}
