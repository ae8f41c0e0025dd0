using System;
using System.Security;
using System.Security.Permissions;
using System.Web;
using System.Linq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.Web.Services.Security
{
    /// <summary>
    /// Represents and manages a permission. This class cannot be inherited.
    /// </summary>
    public sealed class WebMethodAccessPermission : System.Security.IPermission, System.Security.ISecurityEncodable
    {
        private NetworkSegments m_allow;
        private NetworkSegments m_deny;

        public WebMethodAccessPermission(NetworkSegments allow, NetworkSegments deny)
        {
            m_allow = allow;
            m_deny = deny;
        }

        /// <summary>
        /// Returns a copy of this instance
        /// </summary>
        /// <returns>Returns a copy of this instance</returns>
        public System.Security.IPermission Copy()
        {
            return new WebMethodAccessPermission(m_allow, m_deny);
        }

        /// <summary>
        /// creates a permission where this permission and a target
        /// share no access at all.
        /// </summary>
        /// <param name="permision">The target permission.</param>
        /// <returns>With this implementation, the method always returns this permission.</returns>
        public System.Security.IPermission Intersect(System.Security.IPermission permision)
        {
            return this;
        }

        /// <summary>
        /// Creates a permission that is the union of this permission and a target.
        /// </summary>
        /// <param name="permision">The target permission.</param>
        /// <returns>With this implementation, the method always returns this permission.</returns>
        public System.Security.IPermission Union(System.Security.IPermission permision)
        {
            return this;
        }

        /// <summary>
        /// A target specifies all access that this permission specifies.
        /// </summary>
        /// <param name="permision">The target permission.</param>
        /// <returns>With this implementation, the method always returns false.</returns>
        public bool IsSubsetOf(System.Security.IPermission permision)
        {
            return false;
        }

        /// <summary>
        /// Demands that the caller have specified permission.
        /// </summary>
        public void Demand()
        {
            string xForwardedAddress = GetXForwardedForIFPresent();
            string sourceAddress = HttpContext.Current.Request.UserHostAddress;

            if (!(!string.IsNullOrWhiteSpace(xForwardedAddress) && m_allow.Exists(xForwardedAddress)) && !m_allow.Exists(sourceAddress))
            {
                // Neither the X-Forwarded-For address nor the source is allowed
                HttpResponseCodes.Return403Forbidden(HttpContext.Current.Items["PRIVITIA.Welfare.UserContext.Properties"] as System.Collections.Generic.Dictionary<string, string>);
            }

            if (m_deny != null && !string.IsNullOrWhiteSpace(xForwardedAddress) && m_deny.Exists(xForwardedAddress))
            {
                // X-Forwarded-For address has been expliicitly denied
                HttpResponseCodes.Return403Forbidden(HttpContext.Current.Items["PRIVITIA.Welfare.UserContext.Properties"] as System.Collections.Generic.Dictionary<string, string>);
            }

            if (m_deny != null && m_deny.Exists(sourceAddress))
            {
                // Source address address has been expliicitly denied
                HttpResponseCodes.Return403Forbidden(HttpContext.Current.Items["PRIVITIA.Welfare.UserContext.Properties"] as System.Collections.Generic.Dictionary<string, string>);
            }
        }

        /// <summary>
        /// This method returns an XML encoding of the security object and its state.
        /// </summary>
        /// <returns>Returns a System.Security.SecurityElement object containing the XML encoding of the security object, including any
        /// state information.</returns>
        public System.Security.SecurityElement ToXml()
        {
            SecurityElement element = new SecurityElement("IPermission");

            // Defines the type by .NET. Type information is require when deserialized in the system host configuration file.
            string assemblyName = typeof(WebMethodAccessPermission).AssemblyQualifiedName;
            element.AddAttribute("class", assemblyName);
            element.AddAttribute("version", "1.0");
            element.AddAttribute("allow", m_allow.ToString());
            element.AddAttribute("deny", m_deny.ToString());
            return element;
        }

        public void FromXml(System.Security.SecurityElement e)
        {
            string className = e.Attribute("class");
            string version = e.Attribute("version");
            string allow = e.Attribute("allow");
            string deny = e.Attribute("deny");

            if (className != typeof(WebMethodAccessPermission).AssemblyQualifiedName)
                throw new ArgumentException("Invalid permission object");

            if (version != "1.0")
                throw new ArgumentException("Version " + version + " does not match current version of the permission");

            m_allow = new NetworkSegments(allow);
            m_deny = new NetworkSegments(deny);
        }

        private string GetXForwardedForIFPresent()
        {
            string xForwardedAddress = string.Empty;

            if (!PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.IsInitialized)
            {
                return string.Empty;
            }

            var properties = HttpContext.Current.Items["PRIVITIA.Welfare.UserContext.Properties"] as System.Collections.Generic.Dictionary<string, string>;

            string domain;

            if (properties == null || !properties.TryGetValue("Domain",out domain))
            {
                 domain = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain.DomainId;
            }

            var reader = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.GetReader(domain);

            if (reader.ContainsKey("Common.Web.ReadXForwardedForHeaderForSourceIP")
                && reader.ReadBool("Common.Web.ReadXForwardedForHeaderForSourceIP")
                && !string.IsNullOrWhiteSpace(HttpContext.Current.Request.Headers["X-Forwarded-For"]))
            {                
                // X-Forwarded-For can contained multiple addresses in a comma separated list. We grab the last one,
                // which is the address appended by the proxy in front of this host
                string last = (from s in HttpContext.Current.Request.Headers["X-Forwarded-For"].Split(new[] {','},StringSplitOptions.RemoveEmptyEntries) select s.Trim()).LastOrDefault();

                if (!string.IsNullOrWhiteSpace(last))
                {
                    xForwardedAddress = last;
                }
            }

            return xForwardedAddress;
        }
    }
}
