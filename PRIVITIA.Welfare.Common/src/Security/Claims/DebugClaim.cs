/*
 * A mutable claim type and value pair that XmlSerializer can fill through its public setters. Both
 * properties stay null until set, because no defaults are assigned.
 */
namespace PRIVITIA.Welfare.Common.Security.Claims
{
    /// <summary>
    ///     Claim with ClaimType/Value from XML that will be used if DebugClaimsOnly is enabled
    ///     in XML config.
    /// </summary>
    public class DebugClaim
    {
        private string _type;
        private string _value;

        /// <summary>
        ///     The type.
        /// </summary>
        public string Type { get => _type; set => _type = value; }

        /// <summary>
        ///     The value.
        /// </summary>
        public string Value { get => _value; set => _value = value; }
    }
}
