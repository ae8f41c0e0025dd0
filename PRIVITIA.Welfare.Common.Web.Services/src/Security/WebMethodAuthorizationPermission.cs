/*
 * A custom permission whose Demand performs HTTP Basic authentication against Windows accounts for
 * the current ASP.NET request. It parses the Authorization header and looks up a WindowsUser
 * cached under the encoded token. On a miss, it decodes the token, logs the user on in the
 * configured domain and caches the user; OnRelease disposes users as the cache drops them. The
 * resulting principal is set on HttpContext and, when impersonation is on, on the thread as well.
 * ToXml and FromXml round-trip domain, realm, timeout and impersonate as element attributes.
 */
using PRIVITIA.Welfare.Common.Security;
using System;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.IO.Compression;
using System.Web.Caching;
using System.Configuration;

namespace PRIVITIA.Welfare.Common.Web.Services.Security
{
    public sealed class WebMethodAuthorizationPermission : IPermission, ISecurityEncodable
    {
        private string m_domain;
        private string m_realm;
        private int m_timeout;
        private bool m_impersonate;
        private bool m_debug;

        /// <summary>
        /// timeout is in minutes and becomes the cache's sliding expiration. A missing or
        /// unparsable Debug app setting leaves m_debug false, so authentication stays active.
        /// </summary>
        public WebMethodAuthorizationPermission( string domain, string realm, int timeout, bool impersonate )
        {
            m_domain = domain;
            m_realm = realm;
            m_timeout = timeout;
            m_impersonate = impersonate;

            bool debug = false;
            if ( bool.TryParse( ConfigurationManager.AppSettings[ "Debug" ], out debug ) )
            {
                m_debug = debug;
            }
        }

        public static void OnRelease( string key, object value, CacheItemRemovedReason reason )
        {
            if ( value is WindowsUser )
                (value as WindowsUser).Dispose();
        }

        #region IPermission Members

        public IPermission Copy()
        {
            return new WebMethodAuthorizationPermission( m_domain, m_realm, m_timeout, m_impersonate );
        }

        public IPermission Intersect( IPermission permision )
        {
            return this;
        }

        public IPermission Union( IPermission permision )
        {
            return this;
        }

        public bool IsSubsetOf( IPermission permision )
        {
            return false;
        }

        public void Demand()
        {
            if ( m_debug == false )
            {
                string authorization;
                string schema;
                System.Web.HttpRequest request = System.Web.HttpContext.Current.Request;
                System.Web.HttpResponse response = System.Web.HttpContext.Current.Response;

                try
                {
                    authorization = request.Headers[ "Authorization" ];

                    if ( string.IsNullOrEmpty( authorization ) )
                    {
                        throw new SecurityException( "Not authorized!" );
                    }
                    else
                    {
                        // Splitting on single spaces gives two elements for "Basic <token>". Extra
                        // spaces between the scheme and the token produce more elements, and the
                        // request is rejected.
                        string[] elements = authorization.Split( new char[] { ' ' } );

                        if ( elements.Length != 2 )
                        {
                            throw new SecurityException( "Bad authorizarion field!" );
                        }
                        else
                        {
                            schema = elements[ 0 ];
                            authorization = elements[ 1 ];

                            if ( schema.ToLower() != "basic" )
                            {
                                throw new SecurityException( "Not supported schema!" );
                            }
                        }
                    }
                    // The cache key is the still-encoded token, so the same user name sent with a
                    // different password gets its own entry and its own logon.
                    WindowsUser user = ( WindowsUser )System.Web.HttpRuntime.Cache[ authorization ];
                    if ( user == null )
                    {
                        // The decoded text is split only at the first colon, so a password may
                        // itself contain colons. A token with no colon fails the length check, and
                        // invalid base64 throws FormatException, which ends in the same 401.
                        string[] credentials = Encoding.GetEncoding( "iso-8859-1" ).GetString( Convert.FromBase64String( authorization ) ).Split( new char[] { ':' }, 2 );

                        if ( credentials.Length != 2 )
                        {
                            throw new SecurityException( "Bad decoded authorizarion field!" );
                        }

                        user = new WindowsUser();
                        user.Logon( credentials[ 0 ], credentials[ 1 ], m_domain, WindowsUser.LogonType.NETWORK_CLEARTEXT );

                        // The sliding expiration of m_timeout minutes renews the entry on each
                        // hit. NotRemovable keeps memory pressure from evicting it, and any
                        // removal still reaches OnRelease.
                        System.Web.HttpRuntime.Cache.Insert(
                            authorization,
                            user,
                            null,
                            System.Web.Caching.Cache.NoAbsoluteExpiration,
                            new TimeSpan( 0, m_timeout, 0 ),
                            CacheItemPriority.NotRemovable,
                            new CacheItemRemovedCallback( OnRelease )
                        );
                    }

                    System.Web.HttpContext.Current.User = new WindowsPrincipal( user.Identity() );

                    if ( m_impersonate == true )
                    {
                        System.Threading.Thread.CurrentPrincipal = System.Web.HttpContext.Current.User;
                        System.Web.HttpContext.Current.Items[ "ws-ctx" ] = user.Impersonate();
                    }
                }
                catch ( Exception e )
                {
                    // log the exception ...
                    response.AppendToLog( e.Message );

                    // return the HTTP 401 response
                    response.AddHeader( "WWW-Authenticate", "Basic realm=\"" + m_realm + "\"" );
                    // Every exception above, including the SecurityExceptions raised for header
                    // problems, ends here. The message goes to the server log, a Basic challenge
                    // naming the realm is added, and the response is ended with 401 Unauthorized.
                    response.StatusCode = 401;
                    response.StatusDescription = "Unauthorized";
                    response.End();
                }
            }
        }

        #endregion

        #region ISecurityEncodable Members

        public SecurityElement ToXml()
        {
            SecurityElement e = new SecurityElement( "IPermission" );
            string assembly = typeof( WebMethodAuthorizationPermission ).AssemblyQualifiedName;

            e.AddAttribute( "class", assembly );
            e.AddAttribute( "version", "1.0" );
            e.AddAttribute( "domain", m_domain );
            e.AddAttribute( "realm", m_realm );
            e.AddAttribute( "timeout", m_timeout.ToString() );
            e.AddAttribute( "impersonate", m_impersonate.ToString() );

            return e;
        }

        /// <summary>
        /// Accepts only elements whose class is this exact assembly-qualified type and whose
        /// version is "1.0". int.Parse and bool.Parse throw on a missing or malformed timeout or
        /// impersonate value.
        /// </summary>
        public void FromXml( SecurityElement e )
        {
            string assembly = e.Attribute( "class" );
            string version = e.Attribute( "version" );

            if ( assembly != typeof( WebMethodAuthorizationPermission ).AssemblyQualifiedName )
            {
                throw new ArgumentException( "Invalid permission object" );
            }
            else if ( version != "1.0" )
            {
                throw new ArgumentException( "Version " + version + " does not match current version of the permission" );
            }
            else
            {
                this.m_domain = e.Attribute( "domain" );
                this.m_realm = e.Attribute( "realm" );
                this.m_timeout = int.Parse( e.Attribute( "timeout" ) );
                this.m_impersonate = bool.Parse( e.Attribute( "impersonate" ) );
            }
        }

        #endregion
    }
}
