/*
 * Prepares a Silverlight host page. It injects a script that pings the web host every ten minutes,
 * and during load it fills an InitParameterData object with the user's identity, roles, resolver
 * URI, UI culture and domain. Identity is passed as a freshly created artifact when the execution
 * context holds an identity key, and otherwise as a user id and names. Derived pages read
 * InitParameter, whose ToString gives a comma-separated key=value string. The page also offers a
 * one-day cache whose reads consume the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Xml.Serialization;

using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.ServiceModel;

namespace PRIVITIA.Welfare.Common.Web
{
    /// <summary>
    /// Defines the base page for the silverlight placed ASPX page. Responsible for 
    /// collecting the initialization properties for the Silverlight application and
    /// keeping the web host alive.
    /// </summary>
    public class SilverlightContainerBasePage : BasePage
    {
        /// <summary>
        /// Adds the ping to web host script to load the function.
        /// </summary>
        /// <param name="e">The e.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Registering during init puts the ping script on every rendering of the page.
            RegisterPingToWebHostScript();
        }

        /// <summary>
        /// Creates the initialization parameters.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // With an identity key, the artifact stands in for the user details entirely, and
            // ToString then emits the artifact and omits userId and names.
            if (ExecutionContext.Properties.ContainsKey("Common.Welfare.IdentityKey"))
            {

                // Creating an artifact and serialize it.
                
                var proxyService = new ArtifactService(ExecutionContext.DomainId);
                string artifact = proxyService.CreateArtifact(ExecutionContext.Properties["Common.Welfare.IdentityKey"]);
                _initParamterData.Artifact = artifact;                
            }
            else
            {
                _initParamterData.UserId = ExecutionContext.CurrentPrincipal.Identity.Name;

                // Both name properties must be present in the execution context when no identity
                // key exists.
                _initParamterData.FirstName = ExecutionContext.Properties["FirstName"];
                _initParamterData.LastName = ExecutionContext.Properties["LastName"];
            }
         
            // Roles must already be placed in Context.Items by earlier pipeline code; ToString
            // joins them with '|'.
            _initParamterData.Roles = (List<string>)Context.Items["PRIVITIA.Welfare.UserContext.Roles"];
            // The resolver address is read as a URI from the domain configuration under a fixed
            // key and stored in its string form.
            _initParamterData.ResolverURI = ConfigurationManager.GetReader(ExecutionContext.DomainId).ReadUri("mak://bonnie").ToString();

            _initParamterData.UICulture = ExecutionContext.CurrentUICulture.ToString();
            
            _initParamterData.Domain = ExecutionContext.DomainId;

            // base.OnLoad runs after the data is filled, so Load handlers in derived pages see a
            // complete InitParameter.
            base.OnLoad(e);
        }

        /// <summary>
        /// Gets the auto-generated InitParameter data for the Silverlight application.
        /// </summary>
        /// <value>The init parameter.</value>
        protected InitParameterData InitParameter
        {
            get { return _initParamterData; }
        }


        /// <summary>
        /// Add the cache value.
        /// </summary>
        /// <param name="key">Cache key</param>
        /// <param name="value">Serialize Object</param>
        public void AddToCache(string key, object value)
        {           
            // Entries expire one day after insertion, measured in local time.
            ModuleCache.Instance.AddToCache(key, value, DateTime.Now.AddDays(1));
        }

        /// <summary>
        /// Try to retrieve a value from the cache.
        /// </summary>
        /// <param name="key">Cache Key</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">key</exception>
        public static bool TryGetCacheValue(string key, ref object value)
        {
            bool cacheSuccess = false;

            if (string.IsNullOrEmpty(key))
            {
                // Both null and empty keys throw here, before the cache is consulted.
                throw new ArgumentNullException("key", "Key Cannot Be Null");
            }

            cacheSuccess = ModuleCache.Instance.TryGetCacheValue(key, ref value);

            // A hit removes the entry, so each cached value can be read once.
            if (cacheSuccess) ModuleCache.Instance.RemoveFromCache(key);

            return cacheSuccess;
        }


        protected string QueryString_GenerateNewArtifacts
        {
            get
            {
                // Fixed name of a query string parameter, exposed to derived pages.
                return "GenerateNewArtifacts";
            }
        }

        private void RegisterPingToWebHostScript()
        {
            // build script with parameters

            StringBuilder scriptBuilder = new StringBuilder();
            // The interval is in milliseconds, so 600000 is inserted as the setInterval delay.
            string total = RefreshTimeOut().ToString();
            // The script is registered as a startup script under type string and key TimerScript,
            // and ClientScriptManager adds a given type and key only once per page.
            scriptBuilder.Append("<script language='javascript'>");
            scriptBuilder.Append("var timer = setInterval(\"RefreshWebHost()\"," + total + ");"); // run refresh every ~10 min
            scriptBuilder.Append("function RefreshWebHost() {");
            scriptBuilder.Append("try {");
            scriptBuilder.Append("var xhReq = new XMLHttpRequest();");
            scriptBuilder.Append("var data = new Date().getTime();");
            // The synchronous GET carries the current time as RandomNo, so each ping has a
            // distinct URL and is not served from a browser cache; any script error is swallowed.
            scriptBuilder.Append("xhReq.open(\"GET\", \"xgetapplicationcontext.aspx?RandomNo=\"+data, false);");
            scriptBuilder.Append("xhReq.send(null);");
            scriptBuilder.Append("} catch (Error) { }");
            scriptBuilder.Append("}");
            scriptBuilder.Append("</script>");

            // register client script (inject client script)
            Page.ClientScript.RegisterStartupScript(typeof(string), "TimerScript", scriptBuilder.ToString());
        }


        private int RefreshTimeOut()
        {
            // 600000 ms = 600 s = 10 minutes.
            return 600000; // 10 min
        }


        /// <summary>
        /// Filled in OnLoad and exposed through InitParameter; each page instance has its own copy.
        /// </summary>
        private InitParameterData _initParamterData = new InitParameterData();


        /// <summary>
        /// Class that encapsulates all the initialization parameters
        /// of the Silverlight application.
        /// </summary>
        protected class InitParameterData
        {
            /// <summary>
            /// Setters are the only accessors, so values leave this object only through ToString;
            /// fields without an initializer stay null until set.
            /// </summary>
            private string _artifact;
            private string _userId;
            private List<string> _roles;
            private string _resolverUri;
            private string _configurationProviderUri;

            public string Domain
            {
                set { _domain = value; }
            }
            public string UICulture
            {
                set { _uiCulture = value; }
            }

            public string UserHostAddress
            {
                set { _userHostAddress = value; }
            }
            public string Artifact
            {
                set { _artifact = value; }
            }

            public string UserId
            {
                set { _userId = value; }
            }

            public string FirstName
            {
                set { _firstName = value; }
            }

            public string LastName
            {
                set { _lastName = value; }
            }

            public List<string> Roles
            {
                set { _roles = value; }
            }

            public string ResolverURI
            {
                set { _resolverUri = value; }
            }

            public string ConfigurationProviderUri
            {
                set { _configurationProviderUri = value; }
            }


            public override string ToString()
            {
                // Builds e.g. "domain=D,resolverUri=U,roles=a|b,uiculture=sv-SE,artifact=X". An
                // artifact takes precedence; userId and names are appended only when no artifact
                // is set, and with neither the string ends after uiculture.
                string data = string.Empty;
                
                data += @"domain=" + _domain; 
                data += @"," + @"resolverUri=" + _resolverUri;
                // Roles must be non-null here, since ToArray is called on it.
                data += @"," + @"roles=" + string.Join("|", _roles.ToArray());
                data += @"," + @"uiculture=" + _uiCulture;

                if (!String.IsNullOrEmpty(_artifact))
                {
                    data += @"," + @"artifact=" + _artifact;
                }
                else if (!String.IsNullOrEmpty(_userId))
                {
                    data += @"," + @"userId=" + _userId;
                    data += @"," + @"firstName=" + _firstName;
                    data += @"," + @"lastName=" + _lastName;
                }

                return data;
            }




            private string _userHostAddress = string.Empty;
            private string _uiCulture = string.Empty;
            private string _domain=string.Empty;

            private string _firstName=string.Empty;
            private string _lastName = string.Empty;
        }
    }
}
