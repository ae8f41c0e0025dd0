/*
 * Supports the identity provider's login flow for the current HTTP request. The Domain property
 * resolves the active domain from the query string, then from a metadomain cookie, then from the
 * single configured domain, and its setter writes that cookie. AuthenticateUser and
 * AuthenticateUserEx pick a provider from the method list and authenticate with credentials built
 * from the request. They then fill any missing Actor, Domain, MethodTypeID, NetTypeID and
 * IdpMethod entries in the returned user info. GetNetId classifies the caller's IP against the
 * domain's trusted zones, and ChangePassword delegates to a provider chosen the same way.
 */
using System;
using System.Web;
using System.Collections.Generic;

using PRIVITIA.Welfare.Common.Formatters;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Web.Security;

namespace PRIVITIA.Welfare.Common.Web.Helpers
{

    /// <summary>
    /// This class implements the helper methods used by the IDP.
    /// </summary>     
    public class IDPWebHelper : IIDPWebHelper
    {
        /// <summary>
        /// Both accessors read HttpContext.Current, so the property only works while a request is
        /// being processed.
        /// </summary>
        public string Domain
        {      
            get
            {
                string returnDomain = null;
                HttpContext context = HttpContext.Current;

                returnDomain = context.Request.QueryString["domain"];

                // The query string takes precedence over the cookie, and an empty domain parameter
                // counts as absent, so control falls through to the cookie.
                if (string.IsNullOrEmpty(returnDomain))
                {
                    HttpCookie metaDomain = context.Request.Cookies.Get("metadomain");

                    if (metaDomain == null)
                    {
                        //Get Default domain
                        if (ConfigurationManager.IsInitialized)
                        {
                            // Without a cookie, a default is taken only when exactly one domain is
                            // configured; zero or several throw ApplicationException. If
                            // configuration is not initialized the getter returns whatever the
                            // query string gave, which is null or empty.
                            System.Collections.Generic.List<PRIVITIA.Welfare.Common.Configuration.ConfigurationDomain> domainList = ConfigurationManager.ListDomains();
                            int countDomains = domainList.Count;

                            if (countDomains == 1)
                            {
                                returnDomain = domainList[0].DomainId;
                            }
                            else
                            {
                                //The is either no domain or many domains and it should never be able to come here
                                throw new System.ApplicationException("No domain found!");
                            }
                        }
                    }
                    else
                    {
                        returnDomain = metaDomain.Value;
                    }
                }

                return returnDomain;
            }
            set
            {
                // When the incoming request already carries a metadomain cookie with the same
                // value, nothing is sent. Otherwise a cookie with no expiry set is appended to the
                // response.
                HttpContext ctx = HttpContext.Current;

                // does the cookie already exist with the correct value? then don't create it again (silly as that sounds)
                if (ctx.Request.Cookies.Get("metadomain") != null && ctx.Request.Cookies.Get("metadomain").Value == value)
                    return;

                // create the cookie...
                HttpCookie metaDomain = new HttpCookie("metadomain", value);
                
                // the cookie is now ready to go!
                ctx.Response.AppendCookie(metaDomain);
            }
        }

        public int GetNetId(string domain, string ip)
        {
            // This is the fallback trusted-zone list used when configuration is not initialized.
            // With configuration, the domain's TrustedZones setting replaces it, and NetType
            // substitutes the same fallback if that setting is empty.
            string TrustedNets = "0.0.0.0/32";
            if (ConfigurationManager.IsInitialized)
            {
                Configuration.ConfigurationReader configReader = ConfigurationManager.GetReader(domain);
                TrustedNets = configReader.ReadString("Common.Web.IDP.Security.TrustedZones");
            }
            NetType netType = new NetType();
            // The result is 2 when ip falls inside the trusted networks and 1 otherwise.
            return netType.GetNetTypeId(ip, TrustedNets);
        }

        /// <summary>
        /// Returns the provider's boolean result unchanged. The enrichment of userInfo runs whether
        /// authentication succeeded or failed, and it never overwrites keys the provider already
        /// set.
        /// </summary>
        public bool AuthenticateUser(string username, string password, string actor, string domain, out Dictionary<string, string> userInfo, string authType, List<Method> methodList)
        {
            Method method;
            string methodTypeId;

            // The Domain entry comes from the Domain property (query string, cookie or single
            // configured domain), while the domain argument is used only below as a fallback entry
            // in userInfo.
            Dictionary<string, string> userCredentials = new Dictionary<string, string>
            {
                { "UserId", username },
                { "Password", password },
                { "Actor", actor },
                { "Domain", Domain },
                { "UserHostAddress", HttpContext.Current.Request.UserHostAddress }
            };


            // Chooses the provider for authType from methodList and also outputs the chosen Method
            // and its type id, which fill MethodTypeID and IdpMethod below.
            PRIVITIA.Welfare.Common.Security.IAuthentication authProvider = AuthenticationProviderHelper.GetAuthenticationProvider(methodList, authType, out method, out methodTypeId);

            userInfo = new Dictionary<string, string>();

            bool retVal = false;

            retVal = authProvider.Authenticate(userCredentials, out userInfo);
             
            if (!userInfo.ContainsKey("Actor"))
            {
                userInfo.Add("Actor", actor);
            }

            if (!userInfo.ContainsKey("Domain"))
            {
                userInfo.Add("Domain", domain);
            }

            if (!userInfo.ContainsKey("MethodTypeID"))
            {
                userInfo.Add("MethodTypeID", methodTypeId);
            }

            if (!userInfo.ContainsKey("NetTypeID"))
            {
                //Is the user in the LAN or WAN
                if (userInfo.ContainsKey("Domain"))
                {
                    // Diacritics are stripped from the domain before its configuration is read,
                    // and the net type is stored as a string, e.g. "2" for an address inside the
                    // trusted zones.
                    userInfo.Add("NetTypeID", GetNetId(RemoveDiacritics.Remove(userInfo["Domain"]), HttpContext.Current.Request.UserHostAddress).ToString());
                }
                else
                {
                    userInfo.Add("NetTypeID", GetNetId(Domain, HttpContext.Current.Request.UserHostAddress).ToString());
                }
            }

            if (!userInfo.ContainsKey("IdpMethod"))
            {
                // The MethodKey of the Method chosen by the provider lookup records which login
                // method was used.
                userInfo.Add("IdpMethod", method.MethodKey);
            }
            return retVal;
        }

        /// <summary>
        /// Follows the same flow as AuthenticateUser but uses the extended provider interface and
        /// returns its AuthenticationResult instead of a boolean.
        /// </summary>
        public PRIVITIA.Welfare.Common.Security.AuthenticationResult AuthenticateUserEx(string username, string password, string actor, string domain, out Dictionary<string, string> userInfo, string authType, List<Method> methodList)
        {
            Method method;
            string methodTypeId;

            Dictionary<string, string> userCredentials = new Dictionary<string, string>
            {
                { "UserId", username },
                { "Password", password },
                { "Actor", actor },
                { "Domain", Domain },
                { "UserHostAddress", HttpContext.Current.Request.UserHostAddress }
            };


            PRIVITIA.Welfare.Common.Security.IAuthenticationEx authProvider = AuthenticationProviderHelper.GetAuthenticationProviderEx(methodList, authType, out method, out methodTypeId);

            userInfo = new Dictionary<string, string>();
            
            PRIVITIA.Welfare.Common.Security.AuthenticationResult retVal = 0;

            retVal = authProvider.Authenticate(userCredentials, out userInfo);

            if (!userInfo.ContainsKey("Actor"))
            {
                userInfo.Add("Actor", actor);
            }

            if (!userInfo.ContainsKey("Domain"))
            {
                userInfo.Add("Domain", domain);
            }

            if (!userInfo.ContainsKey("MethodTypeID"))
            {
                userInfo.Add("MethodTypeID", methodTypeId);
            }

            if (!userInfo.ContainsKey("NetTypeID"))
            {
                //Is the user in the LAN or WAN
                if (userInfo.ContainsKey("Domain"))
                {
                    // As in AuthenticateUser, the domain has its diacritics removed before the
                    // trusted zones are looked up.
                    userInfo.Add("NetTypeID", GetNetId(RemoveDiacritics.Remove(userInfo["Domain"]), HttpContext.Current.Request.UserHostAddress).ToString());
                }
                else
                {
                    userInfo.Add("NetTypeID", GetNetId(Domain, HttpContext.Current.Request.UserHostAddress).ToString());
                }
            }

            if (!userInfo.ContainsKey("IdpMethod"))
            {
                userInfo.Add("IdpMethod", method.MethodKey);
            }
            return retVal;
        }

        /// <summary>
        /// Resolves the extended provider exactly as AuthenticateUserEx does and reports true only
        /// for AuthenticationResult.Success.
        /// </summary>
        public bool ChangePassword(string newPassword, Dictionary<string, string> userInfo, string actor, string domain, string authType, List<Method> methodList)
        {
            Method method;
            string methodTypeId;

            PRIVITIA.Welfare.Common.Security.IAuthenticationEx authProvider = AuthenticationProviderHelper.GetAuthenticationProviderEx(methodList, authType, out method, out methodTypeId);

            return authProvider.ChangePassword(newPassword, userInfo) == PRIVITIA.Welfare.Common.Security.AuthenticationResult.Success;
         }

    }

}
