/*
 * Pairs an address filter with the minimum clearance that the matching addresses require. isValid
 * grants access only when the filter accepts the address and the zone's level is no higher than
 * the caller's level.
 */
using System;

namespace PRIVITIA.Welfare.Common.Web.Security
{
    public class Zone
    {
        /// <summary>
        /// Member holding value for Uri property.
        /// </summary>
        private UriFilter m_uri;

        /// <summary>
        /// Gets or sets the Uri.
        /// </summary>
        public UriFilter Uri
        {
            get { return m_uri; }
            set { m_uri = value; }
        }

        /// <summary>
        /// Member holding value for SecurityClassification property.
        /// </summary>
        private SecurityClassification m_securityClassification;

        /// <summary>
        /// Gets or sets the SecurityClassification.
        /// </summary>
        public SecurityClassification SecurityClassification
        {
            get { return m_securityClassification; }
            set { m_securityClassification = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Zone()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="uri">URI in a string.</param>
        /// <param name="securityLevel">Security level.</param>
        public Zone(string uri, string securityLevel)
        {
            // Builds a filter that holds one address and parses the named level, which throws on
            // an unknown name. The parameterless constructor leaves both members null until the
            // properties are set.
            m_uri = new UriFilter();
            m_uri.addValidUri(uri);
            m_securityClassification = new SecurityClassification(securityLevel);
        }

        public bool isValid(string uri, SecurityClassification sec)
        {
            // Both conditions must hold. An address outside the filter fails even at the highest
            // clearance, and a matching address fails if the caller's level is below the zone's
            // level.
            if( m_uri.isValid(uri) && m_securityClassification <= sec)
            {
                return true;
            }
            return false;
        }
    }
}
