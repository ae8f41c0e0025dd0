/*
 * Carries a realm and, read lazily, a license key taken from the current HTTP request.
 * LicenseKeyString tries the LicenseKey header first, then the LicenseKey query-string value, and
 * throws SecurityException when both are absent. A key it finds is kept in m_licenseKey, so later
 * reads skip the request. Copy, ToXml and FromXml carry only the realm, never a fetched key.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Web;

namespace PRIVITIA.Welfare.Common.Web.Services.Security
{
    public sealed class WebMethodLicensePermission : IPermission, ISecurityEncodable
    {
        #region Properties

        private string m_realm;
        private string m_licenseKey;

        public string Realm
        {
            get
            {
                return m_realm;
            }
        }

        public string LicenseKeyString
        {
            get
            {
                // The constructor sets the key to the empty string, so the first read always goes
                // to the request. An empty header value counts as absent and falls through to the
                // query string.
                if ( string.IsNullOrEmpty( m_licenseKey ) )
                {
                    m_licenseKey = HttpContext.Current.Request.Headers[ "LicenseKey" ];
                    if ( string.IsNullOrEmpty( m_licenseKey ) )
                    {
                        // Support keys in query string for interop with 
                        // older HTTP clients like Flash
                        m_licenseKey = HttpContext.Current.Request.QueryString[ "LicenseKey" ];
                        if ( string.IsNullOrEmpty( m_licenseKey ) )
                        {
                            throw new SecurityException( "LicenseKey is not specified in the HTTP Header or on Query String" );
                        }
                    }
                }

                return m_licenseKey;
            }
        }

        #endregion

        #region Constructors
        public WebMethodLicensePermission( string realm )
        {
            this.m_realm = realm;
            m_licenseKey = string.Empty;
        }
        #endregion

        public void Demand()
        {
        }

        public bool IsInRealm
        {
            get
            {
                return false;
            }
        }

        public IPermission Intersect( IPermission target )
        {
            return this;
        }

        public bool IsSubsetOf( IPermission target )
        {
            return true;
        }

        /// <summary>
        /// Returns whichever side reports IsInRealm, checking this instance first, and null when
        /// neither does.
        /// </summary>
        public IPermission Union( IPermission target )
        {
            WebMethodLicensePermission WebMethodLicense = ( WebMethodLicensePermission )target;

            if ( this.IsInRealm )
                return this;
            else if ( WebMethodLicense.IsInRealm )
                return target;
            else
                return null;
        }

        public void FromXml( System.Security.SecurityElement e )
        {
            string assembly = e.Attribute( "class" );
            string version = e.Attribute( "version" );
            string realm = e.Attribute( "realm" );

            // The license key is never restored from XML; only the realm is taken once the class
            // and version checks pass.
            if ( assembly != typeof( WebMethodLicensePermission ).AssemblyQualifiedName )
            {
                throw new ArgumentException( "Invalid permission object" );
            }
            else if ( version != "1.0" )
            {
                throw new ArgumentException( "Version " + version + " does not match current version of the permission" );
            }
            else
            {
                m_realm = realm;
            }
        }

        public IPermission Copy()
        {
            return new WebMethodLicensePermission( m_realm );
        }
        public System.Security.SecurityElement ToXml()
        {
            SecurityElement e = new SecurityElement( "IPermission" );
            string assembly = typeof( WebMethodLicensePermission ).AssemblyQualifiedName;

            e.AddAttribute( "class", assembly );
            e.AddAttribute( "version", "1.0" );
            e.AddAttribute( "realm", m_realm );

            return e;
        }
    }
}
