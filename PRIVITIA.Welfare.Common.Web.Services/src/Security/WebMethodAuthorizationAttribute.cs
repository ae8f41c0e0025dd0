using System.Configuration;
using System.Security.Permissions;

namespace PRIVITIA.Welfare.Common.Web.Services.Security
{
    /// <summary>
    /// Represents security attribute that controls access to a method. This class cannot be inherited.
    /// </summary>
    public sealed class WebMethodAuthorizationAttribute : CodeAccessSecurityAttribute
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="action">The Windows-based action to be taken with the permission.</param>
        public WebMethodAuthorizationAttribute(SecurityAction action)
            : base(action)
        {
        }

        private bool m_useAppSettings;

        public bool AppSettings
        {
            get { return m_useAppSettings; }
            set { m_useAppSettings = value; }
        }

        private string m_domain;

        /// <summary>
        /// The domain name
        /// </summary>
        public string Domain
        {
            get { return m_domain; }
            set 
            {
                if (m_useAppSettings)
                {
                    m_domain = ConfigurationManager.AppSettings[value];
                }
                else
                {
                    m_domain = value;
                }
            }
        }

        private string m_realm;

        /// <summary>
        /// The realm for which the authorization check is performed
        /// </summary>
        public string Realm
        {
            get { return m_realm; }
            set
            {
                if (m_useAppSettings)
                {
                    m_realm = ConfigurationManager.AppSettings[value];
                }
                else
                {
                    m_realm = value;
                }

            }
        }

        private bool m_impersonate = true;

        /// <summary>
        /// Gets or sets a value indicating whether the authorization should be done base on the impersonation
        /// of the Thread.Principal.Identity (user)
        /// </summary>
        public bool Impersonate
        {
            get { return m_impersonate; }
            set { m_impersonate = value; }
        }

        private int m_timeout = 20;

        /// <summary>
        /// The authorization cache timeout for a specific method
        /// </summary>
        public int Timeout
        {
            get { return m_timeout; }
            set
            {
                if (m_useAppSettings)
                {
                    m_timeout = int.Parse(ConfigurationManager.AppSettings[value.ToString()]);
                }
                else
                {
                    m_timeout = value;
                }

            }
        }

        /// <summary>
        /// Creates and returns a new WebMethodAuthorizationPermission instance.
        /// </summary>
        /// <returns>Returns a new WebMethodAuthorizationPermission instance.</returns>
        public override System.Security.IPermission CreatePermission()
        {
            return new WebMethodAuthorizationPermission(m_domain, m_realm, m_timeout, m_impersonate);
        }
    }
}
