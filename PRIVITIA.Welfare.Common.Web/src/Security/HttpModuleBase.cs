namespace PRIVITIA.Welfare.Common.Web.Security {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Web;
    using PRIVITIA.Welfare.Common.Configuration;
    using PRIVITIA.Welfare.Common.Diagnostics;
    using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents;

    /// <summary>
    /// Used as a a based class for SessionManagerHttpModule and IdentityPortalModule.
    /// Has common methods used by both HTTP modules.  
    /// </summary>
    public class HttpModuleBase {
        private const string CookieName = "IDP";
        private const int MinutesInCache = 20; //minutes

        /// <summary>
        /// Gets the session id from the sesssion cookie in the current HTTPContext
        /// </summary>
        protected string SessionId {
            get { return this.SessionCookie.Value; }
        }

        /// <summary>
        /// Returns true if the incoming request URI is a call to one of the
        /// SOAP API:s where the services is it self responsible for the security.
        /// </summary>
        /// <param name="request">The incoming request.</param>
        /// <returns>
        /// 	<c>true</c> if the request is a security responsibility
        /// 	of the service itself; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsServiceCall(Uri request) {
            if (request.LocalPath.Contains(".asmx") || request.LocalPath.Contains(".svc")) {
                if (request.LocalPath.EndsWith(".asmx") || request.LocalPath.EndsWith(".svc")) { // Wsdl
                    return true;
                }
                if (request.LocalPath.IndexOf(".asmx/") + 5 == request.LocalPath.LastIndexOf('/')) { // Soap api
                    return true;
                }
                if (request.LocalPath.IndexOf(".svc/") + 4 == request.LocalPath.LastIndexOf('/')) { // Soap api
                    return true;
                }
            }
            return false;
        }

        public string ApplicationKey {
            get {
                return ConfigurationManager.ApplicationKey;
            }
        }

        /// <summary>
        /// Gets the session cookie.
        /// </summary>
        /// <value>The session cookie.</value>
        private HttpCookie SessionCookie {
            get {
                HttpContext context = HttpContext.Current;
                HttpCookie cookie = context.Request.Cookies.Get(CookieName);
                if (cookie == null) {
                    cookie = new HttpCookie(CookieName) { Value = Guid.NewGuid().ToString() };
                    context.Response.Cookies.Add(cookie);
                } else {
                    if (String.IsNullOrEmpty(cookie.Value)) {
                        cookie.Value = Guid.NewGuid().ToString();
                        context.Response.Cookies.Add(cookie);
                    }
                }
                return cookie;
            }
        }

        /// <summary>
        /// Gets the SessionManagers domain name.
        /// </summary>
        /// <value>Return the current domain</value>
        protected string Domain {
            get {
                HttpContext context = HttpContext.Current;
                string domain = context.Request.QueryString["domain"];
                if (string.IsNullOrEmpty(domain)) {
                    HttpCookie domainCookie = context.Request.Cookies.Get("metadomain");
                    if (domainCookie != null) {
                        domain = domainCookie.Value;
                    } else if (ConfigurationManager.IsInitialized) {
                        List<ConfigurationDomain> domains = ConfigurationManager.ListDomains();
                        int domainCount = domains.Count;
                        if (domainCount == 1) {
                            domain = domains[0].DomainId;
                        } else {
                            /*Really compley situtaion since there are no cookie with the domain information it mean that it there are 
                             * no information about which domain the request comes from and it have to be domain aware.
                             * This problem could be solved by adding the domain to the query string. 
                             * to locate the right IDP.*/
                            throw new ApplicationException("No domain found!");
                        }
                    }

                }
                return domain;
            }
            set {
                HttpCookie domainCookie = new HttpCookie("metadomain", value);
                HttpContext.Current.Response.AppendCookie(domainCookie);
            }
        }

        protected ConfigurationDomain GetUserConfigurationDomain() {
            return ConfigurationManager.GetDomain(Domain);
        }

        /// <summary>
        /// Generally UICulture and the current applications culture are the same. 
        /// However, if the browser is running a different culture then that is the UICulture.
        /// If you have a application that requires culture in a different culture, you can override by 
        /// specifying the UICulture in query via "UICulture" key.
        /// If you would like to maintain culture specify the cookie/usercontext properties. 
        /// </summary>
        /// <returns></returns>
        protected CultureInfo GetCurrentCulture() {
            return GetUserConfigurationDomain().DefaultCulture;
        }

        protected CultureInfo GetCurrentUICulture(UserContextSettings settings) {
            if (settings == null) {
                settings = new UserContextSettings();
            }
            try {
                if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["UICulture"])) {
                    settings.UICulture = HttpContext.Current.Request.QueryString["UICulture"];
                    return new CultureInfo(settings.UICulture);
                }
                if (!string.IsNullOrEmpty(settings.UICulture)) {
                    return new CultureInfo(settings.UICulture);
                }
                if (HttpContext.Current.Request.Cookies.Get("UICulture") != null) {
                    return new CultureInfo(HttpContext.Current.Request.Cookies.Get("UICulture").Value);
                }
            } catch (ArgumentException) {
                // Unknown culture name; use the domain default below.
            }
            return new CultureInfo(GetUserConfigurationDomain().DefaultCulture.Name);
        }

        /// <summary>
        /// Logs out the user cached under the given key.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="key">The cache key.</param>
        protected void DoLogOut(HttpContext context, string key) {
            //Clear session level cookie
            string clearSessionCookie = "true";
            if (!String.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["ClearSessionCookie"])) {
                clearSessionCookie = System.Configuration.ConfigurationManager.AppSettings["ClearSessionCookie"];
            }
            if (clearSessionCookie == "true") {
                context.Response.Cookies.Add(new HttpCookie("ASP.NET_SessionId", ""));
            }
            StringBuilder message = new StringBuilder("Disconnects from ");
            message.Append(context.Request.Url.ToString());
            this.WriteDebugLog("", message.ToString());

            this.RemoveFromCache(key);
            context.Response.Cookies.Add(new HttpCookie(CookieName, ""));
            context.Response.ExpiresAbsolute = new DateTime(1980, 1, 1);
            context.Response.AddHeader("cache-control", "no-store, must-revalidate, private");
            context.Response.AddHeader("Pragma", "no-cache");
        }

        /// <summary>
        /// Adds value to the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        protected void AddToInfinityCache(string key, object value) {
            HttpRuntime.Cache.Insert(key, value,
              null, // No file or cache key dependencies 
              DateTime.UtcNow.AddDays(1), // Add one day 
              System.Web.Caching.Cache.NoSlidingExpiration, //Sliding Expiration
              System.Web.Caching.CacheItemPriority.NotRemovable, null);
        }

        protected void AddToCache(string key, object value) {
            HttpRuntime.Cache.Insert(key, value,
              null, // No file or cache key dependencies 
              DateTime.UtcNow.AddMinutes(MinutesInCache), // Add MinutesInCache minutes 
              System.Web.Caching.Cache.NoSlidingExpiration, //Sliding Expiration
              System.Web.Caching.CacheItemPriority.NotRemovable, null);
        }

        /// <summary>
        /// Tries to get the value from the cache.
        /// </summary>
        /// <typeparam name="T">The type of value</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the value was successfully retrieved; otherwise, <c>false</c></returns>
        protected bool TryGetCacheValue<T>(string key, out T value) {
            object result = HttpRuntime.Cache[key];
            if (result != null) {
                value = (T)result;
                return true;
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// Removes the value from the cache with the key provided.
        /// </summary>
        /// <param name="key">The key.</param>
        protected void RemoveFromCache(string key) {
            HttpRuntime.Cache.Remove(key);
        }

        /// <summary>
        /// Writes to the debug log.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="msg">The MSG.</param>
        protected void WriteDebugLog(string user, string msg) {
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["LogServicesUrl"])) {
                Log log = new Log();
                log.Url = System.Configuration.ConfigurationManager.AppSettings["LogServicesUrl"];
                log.Write(CookieName, "Security", "", user, "", LogLevel.Debug, "", msg);
            } else {
                SysLog log = new SysLog("HttpModule", ""); //very low level
                log.AddInformation("User", user);
                log.ReportDebug(msg);
            }
        }

        /// <summary>
        /// Writes to the information log.
        /// </summary>
        /// <param name="domain">domain</param>
        /// <param name="user">The user.</param>
        /// <param name="role">The role.</param>
        /// <param name="msg">The MSG.</param>
        protected void WriteInfoLog(string domain, string user, string role, string msg) {
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["LogServicesUrl"])) {
                Log log = new Log();
                log.Url = System.Configuration.ConfigurationManager.AppSettings["LogServicesUrl"];
                log.Write(CookieName, "Security", domain, user, role, LogLevel.Information, "", msg);
            } else {
                SysLog log = new SysLog("HttpModule", domain); //high enought level to log to file
                log.AddInformation("Domain", domain);
                log.AddInformation("UserId", user);
                log.AddInformation("Actor", role);
                log.ReportInformation(msg);
            }
        }
    }
}
