/*
 * Declarative form of WebMethodLicensePermission: when the runtime calls CreatePermission, the
 * Realm set on the attribute is passed to a new permission.
 */
using System.Security.Permissions;
using System.Security;

namespace PRIVITIA.Welfare.Common.Web.Services.Security
{
    // Custom attribute used to link with WebMethodLicensePermission
    public sealed class WebMethodLicenseAttribute : CodeAccessSecurityAttribute
    {
        #region Properties

        private string m_realm;

        public string Realm
        {
            get { return m_realm; }
            set { m_realm = value; }
        }

        #endregion

        #region Constructors
        public WebMethodLicenseAttribute( SecurityAction action )
            : base( action )
        {
        }
        #endregion

        /// <summary>
        /// Realm stays null when the attribute does not set it.
        /// </summary>
        public override IPermission CreatePermission()
        {
            return new WebMethodLicensePermission( m_realm );
        }
    }
}
