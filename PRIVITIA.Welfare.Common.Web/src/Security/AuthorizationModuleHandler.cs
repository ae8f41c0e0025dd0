/*
 * Decides, for each request, which application roles a user holds and whether the request may go
 * on. Init hooks OnBeginRequest, which skips service calls and reuses roles cached for the
 * session. Otherwise it loads roles from the configured role providers and the developer debug
 * roles. It checks them against the actor's minimum role, the menu entries and the application
 * role lists, then merges them into the context's role list or returns 403. User data comes from a
 * properties dictionary and a role list that earlier modules stored in HttpContext.Items.
 * PerformDiagnostics separately checks every provider listed across all configuration domains.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Configuration;
using System.Xml;
using System.Net;
using System.IO;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class AuthorizationModuleHandler
    {
        /// <summary>
        /// Supplies the HTTP context, cache, session id, configuration domain and log names that
        /// every member reads request state through.
        /// </summary>
        private IHttpModuleHelper m_helper;

        public AuthorizationModuleHandler(IHttpModuleHelper helper)
        {
            m_helper = helper;
        }

        /// <summary>
        /// Read from the context properties. A missing "Actor" entry is logged and thrown as
        /// CommonException, so PersonId, UserId, ValidateRoles and OnLoadApplicationRoles can all
        /// throw through this getter.
        /// </summary>
        public string Actor
        {
            get
            {
                string actor;
                if (!ContextProperties.TryGetValue("Actor", out actor))
                {
                    SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                    throw new CommonException("Actor missing in context", log.ReportError("Actor missing in context"));
                }
                return actor;
            }
        }

        /// <summary>
        /// Anonymous actors always get an empty string without "PersonId" being read. An absent key
        /// also gives an empty string, which OnLoadApplicationRoles treats as having no identity to
        /// send to the providers.
        /// </summary>
        public string PersonId
        {
            get
            {
                if (Actor == "Actor_Anonymous")
                    return string.Empty;

                string personId;
                if (!ContextProperties.TryGetValue("PersonId", out personId))
                {
                    return string.Empty;
                }
                return personId;
            }
        }

        /// <summary>
        /// Follows the same rules as PersonId, using the "UserId" key. The value also goes into the
        /// 403 log entry.
        /// </summary>
        public string UserId
        {
            get
            {
                if (Actor == "Actor_Anonymous")
                    return string.Empty;

                string userId;
                if (!ContextProperties.TryGetValue("UserId", out userId))
                {
                    return string.Empty;
                }
                return userId;
            }
        }

        /// <summary>
        /// Returns the dictionary an earlier module stored under the user context properties key,
        /// not a copy. It is passed to every role provider, and if it is absent the absence is
        /// logged and thrown as CommonException.
        /// </summary>
        public Dictionary<string, string> ContextProperties
        {
            get
            {
                Dictionary <string, string> contextProperties = (Dictionary <string, string>)m_helper.CurrentHttpContext.Items["PRIVITIA.Welfare.UserContext.Properties"];
                if (contextProperties == null)
                {
                    SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                    throw new CommonException("Context Properties missing", log.ReportError("Context Properties missing"));
                }

                return contextProperties;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Only BeginRequest is hooked, so roles are settled once per request, at the first
        /// pipeline event.
        /// </summary>
        public void Init(IHttpApplication application)
        {
            application.BeginRequest += new EventHandler(OnBeginRequest);
        }

        /// <summary>
        /// Gathers the distinct providers from every configuration domain and adds one
        /// AuthorizationModule step to result.
        /// </summary>
        public void PerformDiagnostics(DiagnosticsResult result)
        {
            List<RoleProvider> providerUris = GetDiagnosticRoleProviderUris();

            PerformDiagnosticsRoleProvider(providerUris, ref result);
        }

        #region Private methods

        /// <summary>
        /// Unlike GetRoleProviderUris, this reads the "&lt;ApplicationKey&gt;.Authorization"
        /// section from every domain that ConfigurationManager lists. A provider is dropped only
        /// when one with the same Uri (ordinal, case-sensitive) and the same Active flag is already
        /// kept. So one Uri set active in one domain and inactive in another appears twice.
        /// </summary>
        private List<RoleProvider> GetDiagnosticRoleProviderUris()
        {
            if (!ConfigurationManager.IsInitialized)
            {
                SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                throw new CommonException("No ConfigurationManager set up", log.ReportError("No ConfigurationManager set up"));
            }

            List<RoleProvider> roleProviders = new List<RoleProvider>();

            RoleProviderConfiguration roleProviderConfiguration = new RoleProviderConfiguration();
            foreach (ConfigurationDomain baseConfigurationDomain in ConfigurationManager.ListDomains())
            {
                ConfigurationSerializer serializer = new ConfigurationSerializer(typeof(RoleProviderConfiguration), ConfigurationManager.GetDomain(baseConfigurationDomain));
                roleProviderConfiguration = (RoleProviderConfiguration)serializer.Deserialize(m_helper.ApplicationKey + ".Authorization");

                foreach (RoleProvider roleProvider in roleProviderConfiguration.RoleProviderList)
                {
                    if (!roleProviders.Exists(delegate(RoleProvider item) { return item.Uri.Equals(roleProvider.Uri) && item.Active.Equals(roleProvider.Active); }))
                    {
                        roleProviders.Add(roleProvider);
                    }
                }
            }

            return roleProviders;
        }

        /// <summary>
        /// Builds one text report for the step, giving each provider's Uri and active flag. Active
        /// providers are created through Factory, and any that implement IHasDiagnostics add their
        /// own steps to result. An exception from creation or from a provider's diagnostics marks
        /// the step failed and sets result.StatusText, but the loop goes on, so StatusText ends up
        /// holding the last failure.
        /// </summary>
        private void PerformDiagnosticsRoleProvider(List<RoleProvider> providerUris, ref DiagnosticsResult result)
        {
            StringBuilder logResult = new StringBuilder();

            DiagnosticStep step = new DiagnosticStep("AuthorizationModule");
            step.Description = "Reading Authorization Providers from MetaService";
            result.Steps.Add(step);
            string failureMessage = string.Empty;

            // An empty list fails the step with a message and leaves result.StatusText unchanged.
            if (providerUris.Count == 0)
            {
                step.Succeeded = false;
                step.Messages.Add("No RoleProviders Exist");
                return;
            }

            bool success = true;
            IRoleProvider provider;
            foreach (RoleProvider rProvider in providerUris)
            {
                // The Uri is parsed before the try block, so an exception from the Uri constructor
                // propagates out of this method instead of being added to the step.
                Uri providerUri = new Uri(rProvider.Uri);

                try
                {
                    if (rProvider.Active)
                    {
                        // "IsActive: True" is written before Factory.Create runs, so an active
                        // provider that then throws still counts as active in the check after the
                        // loop.
                        logResult.Append(Environment.NewLine + Environment.NewLine + "RoleProvider Uri: ");
                        logResult.AppendLine(rProvider.Uri);
                        logResult.Append("IsActive: ");
                        logResult.AppendLine("True");

                        provider = Factory<IRoleProvider>.Create(providerUri);

                        logResult.Append("ProviderExist: ");
                        logResult.AppendLine("True");

                        if (provider != null && provider is IHasDiagnostics)
                        {
                            IHasDiagnostics hd = (IHasDiagnostics)provider;
                            hd.PerformDiagnostics(result);
                        }

                    }
                    else 
                    {
                        logResult.Append(Environment.NewLine + Environment.NewLine + "RoleProvider Uri: ");
                        logResult.AppendLine(rProvider.Uri);
                        logResult.Append("IsActive: ");
                        logResult.AppendLine("False");
                    }
                }

                catch (Exception ex)
                {
                    failureMessage = "Role provider " + providerUri.ToString() + " failed with " + ex.Message;
                    logResult.AppendLine(failureMessage);
                    success = false;
                    result.StatusText = failureMessage;
                }
            }

            // A text search that catches the case where providers were listed but none was active.
            // For example, two inactive providers leave "IsActive: False" twice and no "IsActive:
            // True", so the step fails with "No Role Provider is activated".
            if (logResult.ToString().IndexOf("IsActive:", StringComparison.InvariantCultureIgnoreCase) != -1 && logResult.ToString().IndexOf("IsActive: True", StringComparison.InvariantCultureIgnoreCase) == -1)
            {
                failureMessage = "No Role Provider is activated";
                success = false;
                logResult.AppendLine(Environment.NewLine + Environment.NewLine + failureMessage);
                result.StatusText = failureMessage;
            }

            // The step succeeds only when no provider threw and at least one was active.
            step.Messages.Add(logResult.ToString());
            step.Succeeded = success;
        }

        /// <summary>
        /// A cache hit reuses roles that already passed validation, because only validated roles
        /// are cached, and skips both the provider calls and validation. On a miss, the roles are
        /// loaded and any xget command is served. The request is let through when either the loaded
        /// application roles or the roles already in the context pass ValidateRoles.
        /// </summary>
        private void OnBeginRequest(object sender, EventArgs e)
        {
            //
            // Skip if webservice call
            //
            if (HttpModuleBase.IsServiceCall(m_helper.CurrentHttpContext.Request.Url))
            {
                return;
            }

            // The key is the type name "AuthorizationModuleHandler" followed by the session id, so
            // every request in one session uses the same cache entry.
            string contextKey = GetType().Name + m_helper.SessionId;

            #region Check cache
            List<string> cachedApplicationRoles = null;
            if (m_helper.TryGetCacheValue<List<string>>(contextKey.ToString(), out cachedApplicationRoles))
            {
                AddRolesToContext(cachedApplicationRoles);
                ProcessXCommands(cachedApplicationRoles);
                return;
            }
            #endregion
            
            // Read before AddRolesToContext runs, so this holds only the roles that earlier
            // modules put in the context. AddRolesToContext later appends to this same list
            // object.
            List<string> authenitcationRoles = (List<string>)m_helper.CurrentHttpContext.Items["PRIVITIA.Welfare.UserContext.Roles"];
            List<string> applicationRoles = OnLoadApplicationRoles();
            ProcessXCommands(applicationRoles);

            // Either list is enough, so a user whose providers return nothing can still pass on
            // roles already in the context. Roles are cached only on success, so a denied user is
            // checked again on every request.
            if (ValidateRoles(applicationRoles) || ValidateRoles(authenitcationRoles))
            {
                AddRolesToContext(applicationRoles);
                m_helper.AddToCache(contextKey.ToString(), applicationRoles);
            }
            else
            {
                SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                log.ReportError("UserId: " + UserId + " 403 Error: Access Forbidden");
                HttpResponseCodes.Return403Forbidden(m_helper.CurrentModule, m_helper.CurrentHttpContext, (Dictionary<string, string>)m_helper.CurrentHttpContext.Items["PRIVITIA.Welfare.UserContext.Properties"]);
            }
        }

        /// <summary>
        /// Handles "xget" URLs by the last path segment, compared in lower case. For example, a
        /// request ending in "/XGetUserRoles.aspx" gives "xgetuserroles.aspx" and writes the role
        /// XML, while "xgetuserroles.xsl" returns the embedded stylesheet that the XML points to.
        /// Other segments that start with "xget" match no case and leave the response untouched.
        /// </summary>
        private void ProcessXCommands(List<string> applicationRoles)
        {
            string lastSegment = m_helper.CurrentHttpContext.Request.Url.Segments[m_helper.CurrentHttpContext.Request.Url.Segments.Length-1].ToLower();

            if (lastSegment.StartsWith("xget"))
            {
                switch (lastSegment)
                {
                    // User Roles

                    case "xgetuserroles.xml":
                    case "xgetuserroles.aspx":
                        {
                            WriteUserRoles(applicationRoles);
                            break;
                        }

                    case "xgetuserroles_xsl.aspx":
                    case "xgetuserroles.xsl":
                        {
                            Web.Resources.ResourceHandler.WriteResource(m_helper.CurrentHttpContext.Response, "text/xml", "PRIVITIA.Welfare.Common.Web.Stylesheets.UserRoles.xslt");
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Clears any buffered output and writes a UTF-8 XML document of the actor, the person id
        /// and each role. A processing instruction points the browser at xgetuserroles_xsl.aspx,
        /// which ProcessXCommands serves. The response is then ended, so nothing more is written
        /// after the XML.
        /// </summary>
        private void WriteUserRoles(List<string> applicationRoles)
        {
            m_helper.CurrentHttpContext.Response.Clear();
            m_helper.CurrentHttpContext.Response.ContentEncoding = System.Text.Encoding.UTF8;
            m_helper.CurrentHttpContext.Response.ContentType = "text/xml";

            using (XmlTextWriter textWriter = new XmlTextWriter(m_helper.CurrentHttpContext.Response.OutputStream, Encoding.UTF8))
            {
                textWriter.Formatting = Formatting.Indented;
                textWriter.WriteStartDocument();
                textWriter.WriteProcessingInstruction("xml-stylesheet", "type='text/xsl' href='xgetuserroles_xsl.aspx'");
                textWriter.WriteStartElement("UserRoles");
                textWriter.WriteElementString("Actor", Actor);
                textWriter.WriteElementString("PersonId", PersonId);
                textWriter.WriteStartElement("Roles");
                foreach (string role in applicationRoles)
                {
                    textWriter.WriteElementString("Role", role);
                }
                textWriter.WriteEndElement();
                textWriter.WriteEndElement();

                textWriter.WriteEndDocument();
            }
            m_helper.CurrentHttpContext.Response.End();
        }

        /// <summary>
        /// A null or empty list fails at once. Otherwise the actor's minimum role must be present
        /// unless the actor is anonymous, and then one matching menu role or one matching
        /// application role is enough. Example: actor "Actor_Client" with roles
        /// {"Role_Client","Reports"} passes the actor check, then passes overall if either role is
        /// listed on a visible menu item for this application or under SystemRoles or Roles.
        /// </summary>
        private bool ValidateRoles(List<string> userRoles)
        {
            bool rolesValidated = false;

            if (userRoles == null)
                return rolesValidated;

            if (userRoles.Count == 0)
                return rolesValidated;

            //
            // Check minimun required role
            // Actors
            string actorRole = GetSecurityRoleFromActor(Actor);
            if (actorRole != "Role_Anonymous")
            {
                if (!userRoles.Contains(actorRole))
                    return rolesValidated;
            }

            //
            // Check Menu roles
            //
            rolesValidated = ValidateMenuRoles(userRoles);


            //
            // Check Context Applications roles
            //
            if (!rolesValidated)
                rolesValidated = ValidateApplicationRoles(userRoles);

            return rolesValidated;
        }

        /// <summary>
        /// Throws a configuration error, not a denial, when the application has neither a non-empty
        /// SystemRoles list nor a non-empty Roles list. When either exists, SystemRoles is searched
        /// first, and Roles is searched only if SystemRoles gives no match.
        /// </summary>
        private bool ValidateApplicationRoles(List<string> userRoles)
        {
            bool returnValue = false;

            ConfigurationReader reader = ConfigurationManager.GetReader(m_helper.Domain);
            ConfigurationItem applicationConfig = reader[m_helper.ApplicationKey];

            if (!applicationConfig.ContainsItem("SystemRoles") || applicationConfig["SystemRoles"].Items.Count == 0)
            {
                if (!applicationConfig.ContainsItem("Roles") || applicationConfig["Roles"].Items.Count == 0)
                {
                    SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                    throw new CommonException("No application roles specified for: " + m_helper.ApplicationKey, log.ReportError("No application roles specified for: " + m_helper.ApplicationKey));
                }
            }

            returnValue = ValidateApplicationRoles(userRoles, applicationConfig, "SystemRoles");
            if (!returnValue)
                returnValue = ValidateApplicationRoles(userRoles, applicationConfig, "Roles");

            return returnValue;
        }

        /// <summary>
        /// Returns true on the first configured role value the user holds, and false when the key
        /// is missing. List.Contains makes the match exact and case-sensitive.
        /// </summary>
        private bool ValidateApplicationRoles(List<string> userRoles, ConfigurationItem applicationConfig, string roleKey)
        {
            if (!applicationConfig.ContainsItem(roleKey))
                return false;

            foreach (ConfigurationItem applicationRole in applicationConfig[roleKey])
            {
                if (userRoles.Contains(applicationRole.GetString()))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Walks every menu under "DesktopWeb.Menu" and every item in each menu. An item counts
        /// only if it is visible, its ApplicationKey equals this application's key and it has
        /// Roles. The break leaves only the inner role loop, so scanning goes on over the remaining
        /// items, but the result stays true once set.
        /// </summary>
        private bool ValidateMenuRoles(List<string> userRoles)
        {
            bool returnValue = false;

            ConfigurationReader reader = ConfigurationManager.GetReader(m_helper.Domain);
            if (reader.ContainsKey("DesktopWeb.Menu"))
            {
                if (reader["DesktopWeb.Menu"] != null && reader["DesktopWeb.Menu"].Items != null)
                {
                    foreach (ConfigurationItem menu in reader["DesktopWeb.Menu"].Items)
                    {
                        //
                        // items
                        //
                        foreach (ConfigurationItem item in menu.Items)
                        {
                            if (item.ContainsItem("Visible") && item["Visible"].GetBool() &&
                                item.ContainsItem("ApplicationKey") && item["ApplicationKey"].GetString() == m_helper.ApplicationKey
                                && item.ContainsItem("Roles"))
                            {
                                foreach (ConfigurationItem role in item["Roles"])
                                {
                                    if (userRoles.Contains(role.GetString()))
                                    {
                                        returnValue = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Maps each of the five known actor names to its role, for example "Actor_Professional"
        /// gives "Role_Professional". Any other value, including an empty string, is logged and
        /// thrown as CommonException.
        /// </summary>
        private string GetSecurityRoleFromActor(string actor)
        {
            switch (actor)
            {
                case "Actor_Client":
                    return "Role_Client";

                case "Actor_Operational":
                    return "Role_Operational";

                case "Actor_Professional":
                    return "Role_Professional";

                case "Actor_Relative":
                    return "Role_Relative";

                case "Actor_Anonymous":
                    return "Role_Anonymous";
            }

            SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
            throw new CommonException("Unknown Actor: " + actor, log.ReportError("Unknown Actor: " + actor));
        }

        #region Private methods
        /// <summary>
        /// Anonymous users get exactly "Role_Anonymous". Other users query the providers only when
        /// a person id or user id is present. Developer debug roles are added in every
        /// non-anonymous case, and duplicates across sources are kept.
        /// </summary>
        private List<string> OnLoadApplicationRoles()
        {
            List<string> returnApplicationRoles = new List<string>();

            if (this.Actor == "Actor_Anonymous")
                returnApplicationRoles.Add("Role_Anonymous");
            else
            {
                if (PersonId.Length > 0 || UserId.Length > 0)
                {
                    List<RoleProvider> providerUris = GetRoleProviderUris();
                    returnApplicationRoles.AddRange(LoadFromAuthorizationProvider(providerUris));
                }

                returnApplicationRoles.AddRange(LoadFromDeveloperConfiguration());
            }

            return returnApplicationRoles;
        }

        /// <summary>
        /// Reads "Developer.DebugRoles" from the helper's domain and turns each child item's string
        /// into a role. A missing key gives an empty list.
        /// </summary>
        private IEnumerable<string> LoadFromDeveloperConfiguration()
        {
            List<string> debugRoles = new List<string> ();

            ConfigurationReader configuration = new ConfigurationReader(ConfigurationManager.GetDomain(m_helper.Domain));
            if (configuration.ContainsKey("Developer.DebugRoles"))
            {
                ConfigurationItem roles = configuration["Developer.DebugRoles"];

                roles.ForEach(delegate(ConfigurationItem role)
                {
                    debugRoles.Add(role.GetString());
                });
            }

           return debugRoles;
        }

        /// <summary>
        /// Unlike the diagnostics lookup, this reads only the helper's own domain. It returns the
        /// deserialized list as it is, inactive entries included. An empty list is only logged as
        /// information, and LoadFromAuthorizationProvider then adds nothing.
        /// </summary>
        private List<RoleProvider> GetRoleProviderUris()
        {
            if (!ConfigurationManager.IsInitialized)
            {
                SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                throw new CommonException("No ConfigurationManager set up", log.ReportError("No ConfigurationManager set up"));
            }

            List<RoleProvider> roleProviders = new List<RoleProvider>();

            ConfigurationSerializer serializer = new ConfigurationSerializer(typeof(RoleProviderConfiguration), ConfigurationManager.GetDomain(m_helper.Domain));
            RoleProviderConfiguration roleProviderConfiguration = (RoleProviderConfiguration)serializer.Deserialize(m_helper.ApplicationKey + ".Authorization");

            roleProviders = roleProviderConfiguration.RoleProviderList;

            if (roleProviders.Count <1)
            {
                SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                log.ReportInformation("No Role Providers are active.");
            }
            return roleProviders;
        }

        /// <summary>
        /// Creates the provider for the URI through Factory on each call, logs it, and passes the
        /// context properties to its GetRoles.
        /// </summary>
        private string[] CallAssemblyProvider(string uriString, Dictionary<string, string> properties)
        {
            IRoleProvider provider;

            Uri providerUri = new Uri(uriString);

            provider = Factory<IRoleProvider>.Create(providerUri); 
            SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
            log.ReportInformation("Calling Provider " + provider + " with URI " + providerUri);
            return provider.GetRoles(properties);
        }

        /// <summary>
        /// Joins the roles from active providers in configuration order. A provider that throws is
        /// logged as a warning and skipped, so one failing provider does not stop the others. An
        /// active provider that returns null or no roles is logged only at debug level, and
        /// inactive providers are neither called nor logged.
        /// </summary>
        private List<string> LoadFromAuthorizationProvider(List<RoleProvider> providerUris)
        {
            List<string> allRoles = new List<string>();
            List<string> returnValue = new List<string>();
            string[] roles;

            foreach (RoleProvider rProvider in providerUris)
            {
                roles = null;
                // Parsed outside the try, so an exception from the Uri constructor is not caught
                // here and propagates to OnBeginRequest.
                Uri providerUri = new Uri(rProvider.Uri);

                try
                {
                    if (rProvider.Active)
                    {
                        roles = CallAssemblyProvider(rProvider.Uri, ContextProperties);
                    }
                }
                catch (Exception ex)
                {
                    SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                    log.ReportWarning("Role provider " + providerUri.ToString() + " failed" , ex);
                }
               
                if (roles != null && roles.Length > 0)
                {
                    allRoles.AddRange(roles);
                }
                else
                    if (rProvider.Active)
                    {
                        SecurityLog log = new SecurityLog(m_helper.ApplicationKey + "/" + m_helper.CurrentModule, m_helper.SafeDomain);
                        log.ReportDebug("Role provider " + providerUri.ToString() + " did not provide any roles");
                    }
            }

            returnValue.AddRange(allRoles);

            return returnValue;
        }

        /// <summary>
        /// When earlier modules stored a role list, the application roles are appended to that same
        /// list object. Otherwise a copy is stored, so changes to the context list do not reach the
        /// cached list and changes to the cached list do not reach the context.
        /// </summary>
        private void AddRolesToContext(List<string> applicationRoles)
        {
            if (m_helper.CurrentHttpContext.Items["PRIVITIA.Welfare.UserContext.Roles"] != null)
            {
                List<string> roles = (List<string>)m_helper.CurrentHttpContext.Items["PRIVITIA.Welfare.UserContext.Roles"];
                roles.AddRange(applicationRoles);
            }
            else
            {
                m_helper.CurrentHttpContext.Items["PRIVITIA.Welfare.UserContext.Roles"] = new List<string>(applicationRoles);
            }
        }
        #endregion
        #endregion
    }
}
