/*
 * Gives each non-service request a per-session ExecutionContext during BeginRequest, then serves
 * diagnostic xget responses. The handler builds a cache key from its type name and the session id,
 * and reuses the cached context unless the query string asks for a rebuild. A rebuild combines
 * several inputs: a principal made from the person id or UserId and the roles that earlier modules
 * left in HttpContext.Items, a configuration domain, and stored settings overridden by
 * query-string values. It saves changed settings and raises the static CreateUserContext event
 * before caching. UserContextModule only forwards the IHttpModule calls to
 * UserContextModuleHandler.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using PRIVITIA.Welfare.Common.Diagnostics;
using System.Configuration;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.Web.Resources;

namespace PRIVITIA.Welfare.Common.Web
{
    /// <summary>
    /// Provides a HTTP Module that creates the UserContext
    /// </summary>
    public class UserContextModule : IHttpModule, IHasDiagnostics
    {
        /// <summary>
        /// Keys into HttpContext.Items. Here the person id, roles, properties and authentication
        /// type are only read, never written, so they must be filled before this module's
        /// BeginRequest handler runs.
        /// </summary>
        public const string PersonIdContextKey = "PRIVITIA.Welfare.UserContext.PersonId";
        public const string ActorContextKey = "PRIVITIA.Welfare.UserContext.Actor";
        public const string RolesContextKey = "PRIVITIA.Welfare.UserContext.Roles";
        public const string PropertiesContextKey = "PRIVITIA.Welfare.UserContext.Properties";
        public const string AuthenticationTypeContextKey = "PRIVITIA.Welfare.UserContext.AuthenticationType";
        /// <summary>
        /// Holds the built ExecutionContext for the current request; the ExecutionContext property
        /// and GetUserContextSettings read it back.
        /// </summary>
        public const string UserContextKey = "PRIVITIA.Welfare.UserContext";

        /// <summary>
        /// One handler per module instance; its helper, created with the module name, supplies the
        /// current HttpContext, session id, cache, application key and domain used throughout the
        /// handler.
        /// </summary>
        private UserContextModuleHandler m_handler = new UserContextModuleHandler(new HttpModuleHelper("UserContextModule"));

        #region IHttpModule Members

        /// <summary>
        /// Clean up
        /// </summary>
        public void Dispose()
        {
            m_handler.Dispose();
        }
        
        /// <summary>
        /// Register the BeginRequest event
        /// </summary>
        /// <param name="context"></param>
        public void Init(HttpApplication context)
        {
            // Wrapping the ASP.NET application as IHttpApplication lets the handler subscribe to
            // BeginRequest without depending on HttpApplication directly.
            m_handler.Init(new HttpApplicationWrap(context));
        }

        #endregion

        /// <summary>
        /// The handler always reports a single successful step, so this only confirms the module is
        /// loaded.
        /// </summary>
        public void PerformDiagnostics(DiagnosticsResult result)
        {
            m_handler.PerformDiagnostics(result);
        }
    }

    /// <summary>
    /// Payload for CreateUserContext: subscribers get the same instance that is cached next, so
    /// changes they make to that object persist for the rest of the session.
    /// </summary>
    public class CreateUserContextArgs : EventArgs
    {
        public ExecutionContext UserContext;

        public CreateUserContextArgs(ExecutionContext userContext)
        {
            UserContext = userContext;
        }
    }

    public class UserContextModuleHandler
    {
        private readonly IHttpModuleHelper _helper;

        public UserContextModuleHandler(IHttpModuleHelper helper)
        {
            _helper = helper;
        }

        public delegate void CreateUserContextDelegate(object sender, CreateUserContextArgs args);
        /// <summary>
        /// Static, so subscribers are shared by every handler in the AppDomain; it is raised only
        /// when a context is rebuilt, never when a cached one is reused.
        /// </summary>
        public static event CreateUserContextDelegate CreateUserContext;

        /// <summary>
        /// Reads this request's context from Items and throws a logged CommonException when
        /// InitializeUserContext has not stored one; the Write* diagnostics depend on it having run
        /// first.
        /// </summary>
        private ExecutionContext ExecutionContext
        {
            get
            {
                //Have we got an existing ExecutionContext?
                ExecutionContext context = (ExecutionContext)_helper.CurrentHttpContext.Items[UserContextModule.UserContextKey];

                if (context == null)
                {
                    SecurityLog log = new SecurityLog(string.Format("{0}/{1}", _helper.ApplicationKey, _helper.CurrentModule), _helper.Domain);
                    throw new CommonException("ExecutionContext has not yet been initialized", log.ReportError("ExecutionContext has not yet been initialized"));
                }

                return context;
            }
        }

        /// <summary>
        /// Determines whether or not the http context had valid authentication information
        /// </summary>
        private bool HasValidIdentityOnContext
        {
            get
            {
                IHttpContext httpContext = _helper.CurrentHttpContext;

                //Check that the user is authenticated
                //===============================================================
                if (httpContext.Items[UserContextModule.PropertiesContextKey] == null)
                    return false;

                if (httpContext.Items[UserContextModule.RolesContextKey] == null)
                    return false;

                Dictionary<string, string> properties = (Dictionary<string, string>)
                        httpContext.Items[UserContextModule.PropertiesContextKey];
                List<string> roles = (List<string>)
                        httpContext.Items[UserContextModule.RolesContextKey];

                // A user is present when a non-empty person id is set or the properties carry a
                // UserId key. At least one role is also required, so properties with a UserId but
                // an empty role list yield false.
                bool user = !string.IsNullOrEmpty((string)httpContext.Items[UserContextModule.PersonIdContextKey]) ||
                    properties.ContainsKey("UserId");

                bool role = roles.Count > 0;

                return user && role;
            }
        }

        private bool AllowAnonymousUser
        {
            get
            {
                // A missing or empty setting means false; "true" in any casing means true, and any
                // other text makes bool.Parse throw a FormatException.
                string val = System.Configuration.ConfigurationManager.AppSettings["AllowAnonymousUser"];

                return (!string.IsNullOrEmpty(val) && bool.Parse(val));
            }
        }

        public void Dispose()
        {
        }

        public void Init(IHttpApplication application)
        {
            // Only BeginRequest is subscribed, and Dispose removes nothing.
            application.BeginRequest += OnBeginRequest;
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            //Quite possibly our desision could be made internally in this 
            //class, but I've decided to base it upon the ModuleBase.IsServiceCall method. 
            if (PRIVITIA.Welfare.Common.Web.Security.HttpModuleBase.IsServiceCall(_helper.CurrentHttpContext.Request.Url))
                return;

            // Must precede ProcessXCommands, because the user-context and artifact writers read
            // the context through the ExecutionContext property.
            InitializeUserContext();

            ProcessXCommands();
        }

        /// <summary>
        /// Creates/Loads the UserContext and applies it to the current HttpContext
        /// </summary>
        private void InitializeUserContext()
        {
            // The key is the type name followed by the session id, so a session id "abc" gives
            // "UserContextModuleHandlerabc" and each session caches its own context.
            StringBuilder keyStringBuilder = new StringBuilder(this.GetType().Name);
            keyStringBuilder.Append(_helper.SessionId);
            
           
            ExecutionContext userContext = GetUserContext(keyStringBuilder.ToString());
           
            
            // A null context here means no principal or context could be built, and the client is
            // sent a 403 response.
            if (userContext == null)
            {
                SecurityLog log = new SecurityLog(string.Format("{0}/{1}", _helper.ApplicationKey, _helper.CurrentModule), _helper.SafeDomain);
                log.ReportError("ExecutionContext has not yet been initialized");

                HttpResponseCodes.Return403Forbidden(_helper.CurrentModule, _helper.CurrentHttpContext, (Dictionary<string,string>)_helper.CurrentHttpContext.Items[UserContextModule.PropertiesContextKey]);
            }
            
            // The result is stored even when null; the culture step below is then skipped.
            _helper.CurrentHttpContext.Items[UserContextModule.UserContextKey] = userContext;
            
            if (userContext==null)
                return;

            // Thread cultures control formatting and resource lookup for the rest of the request.
            Thread.CurrentThread.CurrentCulture = userContext.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = userContext.CurrentUICulture;
        }

        #region IHttpModule Members

        public void Init(HttpApplication context)
        {
            // Subscribes the same OnBeginRequest handler as Init(IHttpApplication), but works
            // directly on an ASP.NET application.
            context.BeginRequest += OnBeginRequest;
        }

        #endregion

        public void PerformDiagnostics(DiagnosticsResult result)
        {
            // Always succeeds: the step only records that the module exists.
            DiagnosticStep step = new DiagnosticStep("UserContextModule");

            step.Description = "Checking existens";
            step.Succeeded = true;

            result.Steps.Add(step);
        }

        /// <summary>
        /// Creates/Loads the UserContext and applies it to the current HttpContext
        /// </summary>
        private void InitializeUserContext(IHttpContext context)
        {
            // Follows the same steps as the parameterless overload, but writes to the given
            // context and logs an information entry when a context is built.
            StringBuilder keyStringBuilder = new StringBuilder(this.GetType().Name);
            keyStringBuilder.Append(_helper.SessionId);
            
           
            ExecutionContext userContext = GetUserContext(keyStringBuilder.ToString());
           
            
            if (userContext == null)
            {
                SecurityLog log = new SecurityLog(string.Format("{0}/{1}", _helper.ApplicationKey, _helper.CurrentModule), _helper.SafeDomain);
                log.ReportError("Access forbidden, Creation of User Context Failed");

                HttpResponseCodes.Return403Forbidden(_helper.CurrentModule, _helper.CurrentHttpContext, (Dictionary<string,string>)context.Items[UserContextModule.PropertiesContextKey]);
            } else
            {
                SecurityLog log = new SecurityLog(string.Format("{0}/{1}", _helper.ApplicationKey, _helper.CurrentModule), _helper.SafeDomain);
                log.ReportInformation("User Context Created");
            }
            
            context.Items[UserContextModule.UserContextKey] = userContext;
            
            if (userContext==null)
                return;

            Thread.CurrentThread.CurrentCulture = userContext.CurrentCulture;
            Thread.CurrentThread.CurrentUICulture = userContext.CurrentUICulture;
        }

        private ExecutionContext GetUserContext(string key)
        {
            bool shouldRefresh;
            ExecutionContext userContext;

            // A cache miss always forces a rebuild; on a hit, only the query-string checks can
            // force one. A rebuild re-caches under the same key.
            if (!_helper.TryGetCacheValue(key, out userContext))
            {
                shouldRefresh = true;
            }
            else
            {
                shouldRefresh = ShouldWeRefreshUserContext(userContext);
            }

            if (shouldRefresh)
                userContext = RefreshUserContext(key);

            return userContext;
        }

        /// <summary>
        /// Any one of four query parameters forces a rebuild: RefreshUserContext exactly "true", or
        /// a UICulture, TE_Theme or FontSize value that differs from the cached one. Comparisons
        /// are case-sensitive, so with cached theme "blue", ?TE_Theme=blue keeps the cache and
        /// ?TE_Theme=Blue rebuilds.
        /// </summary>
        private bool ShouldWeRefreshUserContext(IExecutionContext userContext)
        {
            bool shouldRefresh = false;

            if (!string.IsNullOrEmpty(_helper.CurrentHttpContext.Request.QueryString["RefreshUserContext"]) &&
                _helper.CurrentHttpContext.Request.QueryString["RefreshUserContext"] == "true")
            {
                shouldRefresh = true;
            }

            // The cached UI culture is compared by its name; for example, an en-GB culture prints
            // as "en-GB".
            if (!string.IsNullOrEmpty(_helper.CurrentHttpContext.Request.QueryString["UICulture"]) &&
                userContext.CurrentUICulture.ToString() != _helper.CurrentHttpContext.Request.QueryString["UICulture"])
            {
                shouldRefresh = true;
            }

            if (!string.IsNullOrEmpty(_helper.CurrentHttpContext.Request.QueryString["TE_Theme"]) &&
                userContext.CurrentTheme != _helper.CurrentHttpContext.Request.QueryString["TE_Theme"])
            {
                shouldRefresh = true;
            }

            if (!string.IsNullOrEmpty(_helper.CurrentHttpContext.Request.QueryString["FontSize"]) &&
                userContext.CurrentFontSize != _helper.CurrentHttpContext.Request.QueryString["FontSize"])
            {
                shouldRefresh = true;
            }

            return shouldRefresh;
        }

        private ExecutionContext RefreshUserContext(string key)
        {
            // The principal comes first, since it may produce a 403; the domain comes next,
            // because stored settings are looked up per principal and domain.
            IPrincipal userPrincipal = CreateUserPrincipal();
            IConfigurationDomain domain = GetDomainFromUserProperties();

            // When the properties carry no Domain key, the helper's default user domain is used.
            if (domain == null)
                domain = _helper.GetUserConfigurationDomain();

            UserContextSettings storedSettings = GetUserContextSettings(userPrincipal, domain);

            // GetCurrentTheme and GetCurrentFontSize copy query-string overrides into
            // storedSettings while the context is built, which is why IsDirty is checked only
            // afterwards.
            ExecutionContext userContext = new ExecutionContext(domain,
               userPrincipal,
               _helper.GetCurrentCulture(),
               _helper.GetCurrentUICulture(storedSettings),
               GetCurrentTheme(storedSettings),
               GetCurrentFontSize(storedSettings),
               GetUserProperties(storedSettings));

            // Load clears the dirty flag, so settings are saved only when an override was applied.
            // Passing the current value still counts: a stored FontSize of X and ?FontSize=X still
            // triggers a save.
            if (storedSettings.IsDirty)
                UserContextSettings.Save(storedSettings, userContext);

            //Store the domain in the httpcontext for use by httpmodules
            _helper.Domain = domain.DomainId;

            //Trigger any subscribers of the CreateUserContext event.
			if (CreateUserContext != null)
			{
				// Subscribers run before caching, so what they change is what later requests in
				// the session reuse.
				CreateUserContextArgs eventArgs = new CreateUserContextArgs(userContext);
				CreateUserContext(this, eventArgs);
			}

			_helper.AddToCache(key, userContext);

            return userContext;
        }

        /// <summary>
        /// Attempts to load a domain from the user properties
        /// </summary>
        /// <returns></returns>
        private IConfigurationDomain GetDomainFromUserProperties()
        {
            IHttpContext httpContext = _helper.CurrentHttpContext;

            if(!httpContext.Items.Contains(UserContextModule.PropertiesContextKey))
                return null;

            Dictionary<string, string> properties = (Dictionary<string, string>)
                httpContext.Items[UserContextModule.PropertiesContextKey];
            
            if(!properties.ContainsKey("Domain"))
                return null;

            return PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.GetDomain(properties["Domain"]);
        }

        private UserContextSettings GetUserContextSettings(IPrincipal userPrincipal,
            IConfigurationDomain domain)
        {
            // In the flow shown, InitializeUserContext stores the context only after
            // GetUserContext returns, so this is normally null during a rebuild. A temporary en-GB
            // context is then built only to locate this user's stored settings.
            ExecutionContext userContext = (ExecutionContext)_helper.CurrentHttpContext.Items[UserContextModule.UserContextKey];

            if (userContext == null)
                userContext = new ExecutionContext(domain,
                    userPrincipal, new System.Globalization.CultureInfo("en-GB"),
                    new System.Globalization.CultureInfo("en-GB"));

            return UserContextSettings.Load(userContext);
        }

        /// <summary>
        /// A non-empty TE_Theme query value overrides and marks the settings dirty, so
        /// RefreshUserContext persists it; otherwise the stored or default theme is returned.
        /// </summary>
        private string GetCurrentTheme(UserContextSettings settings)
        {
            if (!string.IsNullOrEmpty(_helper.CurrentHttpContext.Request.QueryString["TE_Theme"]))
                settings.Theme = _helper.CurrentHttpContext.Request.QueryString["TE_Theme"];

            return settings.Theme;
        }

        /// <summary>
        /// Same rule as the theme: a non-empty FontSize query value replaces the stored value and
        /// marks the settings dirty.
        /// </summary>
        private string GetCurrentFontSize(UserContextSettings settings)
        {
            if (!string.IsNullOrEmpty(_helper.CurrentHttpContext.Request.QueryString["FontSize"]))
                settings.FontSize = _helper.CurrentHttpContext.Request.QueryString["FontSize"];

            return settings.FontSize;
        }

        /// <summary>
        /// The dictionary from Items is reused rather than copied, so the four settings keys are
        /// written into the same object that earlier modules stored there. Existing keys are
        /// overwritten, and the booleans become "True" or "False".
        /// </summary>
        private Dictionary<string, string> GetUserProperties(UserContextSettings settings)
        {
            IHttpContext httpContext = _helper.CurrentHttpContext;
            Dictionary<string, string> properties;

            if (httpContext.Items.Contains(UserContextModule.PropertiesContextKey))
                properties = (Dictionary<string, string>)
                    httpContext.Items[UserContextModule.PropertiesContextKey];
            else
                properties = new Dictionary<string, string>();

            properties["Theme"] = settings.Theme;
            properties["FontSize"] = settings.FontSize;
            properties["AccessibilityMode"] = settings.AccessibilityMode.ToString();
            properties["ExtendedGUIMode"] = settings.ExtendedGUIMode.ToString();
           
            return properties;
        }

        /// <summary>
        /// There are three outcomes: a GenericPrincipal when identity and roles are valid, an
        /// AnonymousPrincipal when the AllowAnonymousUser setting is true, and otherwise a logged
        /// 403 with a null principal.
        /// </summary>
        private IPrincipal CreateUserPrincipal()
        {
            IPrincipal principal = null;

            //If the http context has valid identity information
            if(HasValidIdentityOnContext)
            {
                IIdentity identity = CreateUserIdentity();
                principal = new GenericPrincipal(identity, CreateUserRoleList());
            }
            else
            {
                //Create an anonymous principal if allowed
                if (AllowAnonymousUser)
                {
                    principal = new AnonymousPrincipal(CreateUserRoleList());
                }
                else
                {
                    SecurityLog log = new SecurityLog(string.Format("{0}/{1}", _helper.ApplicationKey, _helper.CurrentModule), _helper.SafeDomain);
                    log.ReportError("Access Denied");
                    
                    HttpResponseCodes.Return403Forbidden(_helper.CurrentModule, _helper.CurrentHttpContext, (Dictionary<string,string>)_helper.CurrentHttpContext.Items[UserContextModule.PropertiesContextKey]);
                }
            }
            
            return principal;
        }

        /// <summary>
        /// The role list is the roles from Items with the Actor property appended last, so roles
        /// ["Reader"] and Actor "Clerk" give ["Reader", "Clerk"]. If no roles are set, the list
        /// holds just the actor.
        /// </summary>
        private string[] CreateUserRoleList()
        {
            IHttpContext httpContext = _helper.CurrentHttpContext;
            Dictionary<string, string> properties = (Dictionary<string, string>)
                    httpContext.Items[UserContextModule.PropertiesContextKey];
            
            //Add the requriested role
            string requestedRole = null;
            
            if (properties != null && !properties.TryGetValue("Actor", out requestedRole))
            {
                SecurityLog log = new SecurityLog(string.Format("{0}/{1}", _helper.ApplicationKey, _helper.CurrentModule), _helper.SafeDomain);
                log.ReportError("Failed to create role list, actor is missing.");

                HttpResponseCodes.Return403Forbidden(_helper.CurrentModule, _helper.CurrentHttpContext, (Dictionary<string,string>)httpContext.Items[UserContextModule.PropertiesContextKey]);
            }

            List<string> roles = (List<string>)httpContext.Items[UserContextModule.RolesContextKey];

            if (roles==null)
            {
                SecurityLog log = new SecurityLog(string.Format("{0}/{1}", _helper.ApplicationKey, _helper.CurrentModule), _helper.SafeDomain);
                log.ReportInformation("No Roles have been set");
                    
                roles = new List<string>();
            }

            // Add changes the list held in Items itself, and WriteUserContext later lists that
            // same list under ApplicationRoles.
            if (properties != null)
                roles.Add(requestedRole);

            return roles.ToArray();
        }

        /// <summary>
        /// A person id takes precedence over UserId, and the authentication type defaults to
        /// "Unknown". HasValidIdentityOnContext checks the same person-id-or-UserId condition
        /// before this is called.
        /// </summary>
        private IIdentity CreateUserIdentity()
        {
            IIdentity identity;
            IHttpContext httpContext = _helper.CurrentHttpContext;   
                
            string personId = (string)httpContext.Items[UserContextModule.PersonIdContextKey];
            Dictionary<string, string> properties = (Dictionary<string, string>)
                httpContext.Items[UserContextModule.PropertiesContextKey];
            string authenticationType = (string)httpContext.Items[UserContextModule.AuthenticationTypeContextKey];
            
            if(string.IsNullOrEmpty(authenticationType))
                authenticationType = "Unknown";

            if (!string.IsNullOrEmpty(personId))
            {
                identity = new PersonIdentity(personId, authenticationType);
            }
            else
            {
                if (properties.ContainsKey("UserId"))
                {
                    identity = new GenericIdentity(properties["UserId"], authenticationType);
                }
                else
                {
                    SecurityLog log = new SecurityLog(string.Format("{0}/{1}", _helper.ApplicationKey, _helper.CurrentModule), _helper.SafeDomain);
                    throw new CommonException("PersonId or UserId missing from HttpContext", log.ReportError("PersonId or UserId missing from HttpContext"));
                }
            }
            
            return identity;
        }

        private void ProcessXCommands()
        {
            IHttpContext context = _helper.CurrentHttpContext;
            string[] segments = context.Request.Url.Segments;

            // The command is the last URL segment in lower case, so "/app/XGetUserContext.aspx"
            // gives "xgetusercontext.aspx". Names not starting with "xget", and unmatched xget
            // names, let the request continue normally.
            string commandName = segments[segments.Length - 1].ToLower();
            
            if (!commandName.StartsWith("xget"))
                return;
            
            switch(commandName)
            {
                case "xgetusercontext.xml":
                case "xgetusercontext.aspx":
                    WriteUserContext(context);
                    break;
                // Stylesheet cases return an embedded XSLT resource; the XML writers point their
                // xml-stylesheet instruction at these _xsl.aspx names so a browser renders them.
                case "xgetusercontext_xsl.aspx":
                case "xgetusercontext.xsl":
                    ResourceHandler.WriteResource(context.Response, "text/xml", "PRIVITIA.Welfare.Common.Web.Stylesheets.UserContext.xslt");
                    break;
                case "xgetassemblyinfo.xml":
                case "xgetassemblyinfo.aspx":
                    WriteAssemblyInfo(context);
                    break;
                case "xgetassemblyinfo_xsl.aspx":
                case "xgetassemblyinfo.xsl":
                    ResourceHandler.WriteResource(context.Response, "text/xml", "PRIVITIA.Welfare.Common.Web.Stylesheets.AssemblyInfo.xslt");
                    break;
                case "xgetapplicationcontext.xml":
                case "xgetapplicationcontext.aspx":
                    WriteApplicationContext(context);
                    break;
                case "xgetapplicationcontext_xsl.aspx":
                case "xgetapplicationcontext.xsl":
                    ResourceHandler.WriteResource(context.Response, "text/xml", "PRIVITIA.Welfare.Common.Web.Stylesheets.ApplicationContext.xslt");
                    break;
                case "xgetnewartifact.aspx":
                    WriteNewArtifact(context);
                    break;
            }
        }

        private void WriteNewArtifact(IHttpContext context)
        {
            context.Response.Clear();
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentType = "text/plain";

            // Creates an artifact in the context's domain for the value stored under the
            // Common.Welfare.IdentityKey property and returns its id as plain text.
            ServiceModel.ArtifactService artifactService = new PRIVITIA.Welfare.Common.ServiceModel.ArtifactService(ExecutionContext.DomainId);
            string artifactId = artifactService.CreateArtifact(
                this.ExecutionContext.Properties["Common.Welfare.IdentityKey"]);

            context.Response.Write(artifactId);          

            // Response.End stops the rest of the ASP.NET pipeline for this request, so no page
            // handler runs after a diagnostic command.
            context.Response.End();
        }

        private void WriteApplicationContext(IHttpContext context)
        {
            context.Response.Clear();
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentType = "text/xml";

            using (XmlTextWriter writer = new XmlTextWriter(context.Response.OutputStream, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;

                writer.WriteStartDocument();
                writer.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='xgetapplicationcontext_xsl.aspx'");
                
                writer.WriteStartElement("ApplicationContext");

                // Reports the configured meta-service address and this application's key.
                writer.WriteElementString("MetaServiceUri", Configuration.ConfigurationManager.MetaServiceUri.ToString());
                writer.WriteElementString("ApplicationKey", _helper.ApplicationKey);
                
                writer.WriteEndElement();

                writer.WriteEndDocument();
            }

            context.Response.End();
        }

        private void WriteUserContext(IHttpContext context)
        {
            context.Response.Clear();
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentType = "text/xml";

            using (XmlTextWriter writer = new XmlTextWriter(context.Response.OutputStream, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;

                writer.WriteStartDocument();
                writer.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='xgetusercontext_xsl.aspx'");
                writer.WriteStartElement("UserContext");
                
                // Each section is read through the ExecutionContext property, so this throws if
                // InitializeUserContext stored no context.
                writer.WriteElementString("Domain", ExecutionContext.CurrentDomain.DomainId);
                
                writer.WriteStartElement("Principal");
                writer.WriteElementString("Identity", ExecutionContext.CurrentPrincipal.Identity.Name);
                writer.WriteElementString("IsAuthenticated", 
                    ExecutionContext.CurrentPrincipal.Identity.IsAuthenticated.ToString());
                writer.WriteElementString("AuthenticationType", 
                    ExecutionContext.CurrentPrincipal.Identity.AuthenticationType);
                writer.WriteEndElement();

                writer.WriteStartElement("Culture");
                writer.WriteElementString("CurrentCulture", ExecutionContext.CurrentCulture.ToString());
                writer.WriteElementString("CurrentUICulture", ExecutionContext.CurrentUICulture.ToString());
                writer.WriteEndElement();

                writer.WriteStartElement("Visualization");
                writer.WriteElementString("Theme", ExecutionContext.CurrentTheme);
                writer.WriteElementString("FontSize", ExecutionContext.CurrentFontSize);
                writer.WriteEndElement();
                
                writer.WriteStartElement("UserProperties");
                // On a rebuilt context these properties also carry the Theme, FontSize,
                // AccessibilityMode and ExtendedGUIMode keys added by GetUserProperties.
                foreach (KeyValuePair<string, string> entry in ExecutionContext.Properties)
                    writer.WriteElementString(entry.Key, entry.Value);
                writer.WriteEndElement();
                
                writer.WriteStartElement("ApplicationRoles");
                    // Roles are read from Items rather than the principal; on a request that
                    // rebuilt the context, the list also holds the actor appended by
                    // CreateUserRoleList.
                    List<string> roles = (List<string>)
                        _helper.CurrentHttpContext.Items[UserContextModule.RolesContextKey];
                    if (roles != null)
                    {
                        foreach (string role in roles)
                            writer.WriteElementString("Role", role);
                    }
                writer.WriteEndElement();  
                  
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            context.Response.End();
        }       

        private void WriteAssemblyInfo(IHttpContext context)
        {
            context.Response.Clear();
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentType = "text/xml";

            using (XmlTextWriter writer = new XmlTextWriter(context.Response.OutputStream, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;

                writer.WriteStartDocument();
                writer.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='xgetassemblyinfo_xsl.aspx'");

                writer.WriteStartElement("LoadedAssemblies");
                // Lists every assembly loaded in the AppDomain, one Assembly element each, using
                // the properties read by AssemblyProperties.LoadProperties.
                foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
                {
                    Common.Reflection.AssemblyProperties assemblyProperties =
                        Common.Reflection.AssemblyProperties.LoadProperties(assembly);

                    writer.WriteStartElement("Assembly");
                    writer.WriteElementString("Name", assemblyProperties.Name);
                    writer.WriteElementString("Version", assemblyProperties.Version);
                    writer.WriteElementString("FullName", assemblyProperties.FullName);
                    writer.WriteElementString("Description", assemblyProperties.Description);
                    writer.WriteElementString("Product", assemblyProperties.Product);
                    writer.WriteElementString("Copyright", assemblyProperties.Copyright);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            context.Response.End();
        }
    }
}
