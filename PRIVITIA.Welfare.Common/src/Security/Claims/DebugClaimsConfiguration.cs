/*
 * Holds the debug-claims switch and the list of claims that XmlSerializer reads from
 * configuration.
 */
namespace PRIVITIA.Welfare.Common.Security.Claims
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    ///     Holds Debug Claims configuration from config file.
    /// </summary>
    public class DebugClaimsConfiguration
    {
        /// <summary>
        /// Initialised here so that an instance created without XML, or from XML with no list
        /// element, exposes an empty list instead of null. The setter can still assign null.
        /// </summary>
        private List<DebugClaim> _debugClaimsList = new List<DebugClaim>();

        /// <summary>
        /// Whether debug claims are on. Returns
        /// either default claims or provided ones in XML config.
        /// Only to be
        /// used for development, not in production.
        /// </summary>
        public bool DebugClaimsOnly { get; set; }

        /// <summary>
        /// Claims will be applied to the current
        /// claim principal if <see cref="DebugClaimsOnly"/> is true.
        /// </summary>
        [XmlArray("DebugClaimsList")]
        [XmlArrayItem("DebugClaim", typeof(DebugClaim))]
        public List<DebugClaim> DebugClaimsList { get => _debugClaimsList; set => _debugClaimsList = value; }
    }
}
