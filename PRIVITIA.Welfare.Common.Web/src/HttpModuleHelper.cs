/*
 * Gives an HTTP module access to the current request's session id, configuration domain, cultures,
 * cache and logging, read afresh from HttpContext.Current through wrappers on every access. The
 * session id lives in an IDP cookie that is issued with a new GUID when it is absent or empty. The
 * domain is resolved from the query string, a metadomain cookie or configuration, and the culture
 * methods build on it. Log output goes to a remote log service when the LogServicesUrl app setting
 * is present, and to a local SysLog otherwise.
 */
using System;
using System.Web;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Configuration;
using System.Web.Caching;
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Web {

    public class HttpModuleHelper : IHttpModuleHelper {
        /// <summary>
        /// Name of the session cookie. WriteDebugLog and WriteInfoLog also pass it as the first
        /// argument to the remote log.
        /// </summary>
        private const string COOKIENAME = "IDP";
        private string m_moduleName;
        public string SessionId {
            get {
                return SessionCookie.Value; ;
            }
        }
        public string ApplicationKey {
            get { return ConfigurationManager.ApplicationKey; }
        }
        public string CurrentModule {
            get {
                return m_moduleName;
            }
        }

        /// <summary>
        /// Absolute lifetime in minutes used by AddToCache.
        /// </summary>
        private int minutesInCache=20;
        public HttpModuleHelper(string moduleName) {
            m_moduleName = moduleName;
        }

        /// <summary>
        /// A stored null counts as a miss and gives default(T). A value of another type throws
        /// InvalidCastException at the cast.
        /// </summary>
        public bool TryGetCacheValue<T>(string key, out T value) {
            var cachedValue = Cache[key];
            if (cachedValue != null) {
                value = (T)cachedValue;
                return true;
            }
            else {
                value = default(T);
                return false;
            }
        }

        /// <summary>
        /// Reading this has a side effect. When the request carries no cookie, or one with an empty
        /// value, a cookie with a fresh GUID is added to the response, so the client sends it back
        /// on later requests.
        /// </summary>
        private HttpCookie SessionCookie {
            get {
                var httpCookie = CurrentHttpContext.Request.Cookies.Get(COOKIENAME);
                if (httpCookie == null) {
                    httpCookie = new HttpCookie(COOKIENAME);
                    httpCookie.Value = Guid.NewGuid().ToString();
                    CurrentHttpContext.Response.Cookies.Add(httpCookie);
                }
                else if (string.IsNullOrEmpty(httpCookie.Value)) {
                    httpCookie.Value = Guid.NewGuid().ToString();
                    CurrentHttpContext.Response.Cookies.Add(httpCookie);
                }
                return httpCookie;
            }
        }

        /// <summary>
        /// Swallows every exception from Domain, including the one thrown when no domain can be
        /// found, and yields an empty string.
        /// </summary>
        public string SafeDomain {
            get {
                try {
                    return Domain;
                }
                catch {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// The order is the domain query parameter, then the metadomain cookie, then configuration.
        /// With exactly one configured domain its id is used. With zero or several, the
        /// Developer.DebugDomain setting decides, and without it an error is logged and
        /// ApplicationException is thrown. If configuration is not initialized and neither query
        /// nor cookie is present, the result is null.
        /// </summary>
        public string Domain {
            get {
                string domain = null;
                // Check if domain defined as query string(used for testing)
                domain = CurrentHttpContext.Request.QueryString["domain"];
                if (string.IsNullOrEmpty(domain)) {
                    HttpCookie cookie = CurrentHttpContext.Request.Cookies.Get("metadomain");
                    if (cookie == null) {
                        if (ConfigurationManager.IsInitialized) {
                            var domains = ConfigurationManager.ListDomains();
                            int numberOfDomains = domains.Count;
                            if (numberOfDomains == 1) {
                                domain = domains[0].DomainId;
                            }
                            else {
                                ConfigurationReader reader = ConfigurationManager.GetReader(ConfigurationManager.SystemDomain);
                                if (reader.ContainsKey("Developer.DebugDomain"))
                                    domain = reader.ReadString("Developer.DebugDomain");
                                else {
                                    var logger = string.IsNullOrEmpty(ApplicationKey) ? new SysLog(m_moduleName, "") : new SysLog(ApplicationKey + "/" + m_moduleName, "");
                                    logger.ReportError("No domain found!");
                                    throw new ApplicationException("No domain found!");
                                }
                            }
                        }
                    }
                    else {
                        // A cookie with an empty value is returned as it is; only an empty query
                        // parameter falls through to the next source.
                        domain = cookie.Value;
                    }
                }

                return domain;
            }
            // Only writes a response cookie, which the getter's cookie step reads on later
            // requests from that client.
            set {
                HttpCookie cookie = new HttpCookie("metadomain", value);
                CurrentHttpContext.Response.AppendCookie(cookie);
            }
        }

        public ConfigurationDomain GetUserConfigurationDomain() {
            // Any exception from resolving Domain propagates from here and from both culture
            // methods.
            return ConfigurationManager.GetDomain(Domain);
        }

        public CultureInfo GetCurrentCulture() {
            return GetUserConfigurationDomain().DefaultCulture;
        }

        /// <summary>
        /// The order is the UICulture query parameter, then saved settings, then the UICulture
        /// cookie, then the domain's default culture. A null settings gets a local instance, so the
        /// query value stored into it is not visible to the caller.
        /// </summary>
        public CultureInfo GetCurrentUICulture(UserContextSettings settings) {
            if (settings == null)
                settings = new UserContextSettings();
            // An unknown culture name from any source throws ArgumentException, which
            // CultureNotFoundException derives from. That skips the remaining sources and lands on
            // the domain default.
            try {
                if (!string.IsNullOrEmpty(CurrentHttpContext.Request.QueryString["UICulture"])) {
                    // QueryString override
                    var culture = new CultureInfo(CurrentHttpContext.Request.QueryString["UICulture"]);
                    settings.UICulture = CurrentHttpContext.Request.QueryString["UICulture"];
                    return culture;
                }
                else if (!string.IsNullOrEmpty(settings.UICulture)) {
                    // From saved settings
                    return new CultureInfo(settings.UICulture);
                }
                else if (CurrentHttpContext.Request.Cookies.Get("UICulture") != null) {
                    // Cookie
                    return new CultureInfo(CurrentHttpContext.Request.Cookies.Get("UICulture").Value);
                }
            }
            catch (ArgumentException) {
                // Unknown culture name, use ConfigSettings
            }
            // ConfigSettings
            return new CultureInfo(GetUserConfigurationDomain().DefaultCulture.Name);
        }

        public void AddToInfinityCache(string key, object value) {
            // Cached for one day from now with NotRemovable priority, so memory pressure does not
            // evict it. Insert replaces any existing entry under the same key.
            Cache.Insert(key, value, null, DateTime.UtcNow.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null);
        }

        public void AddToCache(string key, object value) {
            // Same as AddToInfinityCache, but expires minutesInCache (20) minutes after insertion.
            Cache.Insert(key, value, null, DateTime.UtcNow.AddMinutes(minutesInCache), System.Web.Caching.Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, null);
        }

        public void RemoveFromCache(string key) {
            Cache.Remove(key);
        }

        public void WriteDebugLog(string user, string msg) {
            // With LogServicesUrl set, the message goes to the remote log service under the
            // Security category; otherwise it goes to a local SysLog with the user attached as
            // extra information.
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["LogServicesUrl"])) {
                new global::PRIVITIA.Welfare.Common.Diagnostics.Log { Url = System.Configuration.ConfigurationManager.AppSettings["LogServicesUrl"] }.Write(COOKIENAME, "Security", "", user, "", global::PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.LogLevel.Debug, "", msg);
            }
            else {
                // The log source is ApplicationKey/module name, or just the module name when no
                // application key is configured.
                var logger = string.IsNullOrEmpty(ApplicationKey) ? new SysLog(m_moduleName, "") : new SysLog(ApplicationKey + "/" + m_moduleName, ""); 
                logger.AddInformation("User", user);
                logger.ReportDebug(msg);
            }
        }

        public void WriteInfoLog(string domain, string user, string role, string msg) {
            // Same routing as WriteDebugLog at information level, with domain, user and role
            // passed along.
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["LogServicesUrl"])) { 
                new global::PRIVITIA.Welfare.Common.Diagnostics.Log { Url = System.Configuration.ConfigurationManager.AppSettings["LogServicesUrl"] }.Write(COOKIENAME, "Security", domain, user, role, global::PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents.LogLevel.Info, "", msg);
            }
            else {
                var logger = string.IsNullOrEmpty(ApplicationKey) ? new SysLog(m_moduleName, "") : new SysLog(ApplicationKey + "/" + m_moduleName, "");
                logger.AddInformation("Domain", domain);
                logger.AddInformation("UserId", user);
                logger.AddInformation("Actor", role);
                logger.ReportInformation(msg);
            }
        }

        public IHttpContext CurrentHttpContext {
            // A new wrapper around HttpContext.Current on each access, so it reflects the request
            // on the calling thread.
            get { return new HttpContextWrap(System.Web.HttpContext.Current); }
        }

        public ICache Cache {
            get { return new CacheWrap(); }
        }
        public void ApplicationCompleteRequest() {

        }
    }
}
