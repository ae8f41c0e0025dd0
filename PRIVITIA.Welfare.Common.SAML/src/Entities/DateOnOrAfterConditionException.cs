/*
 * Exception with a fixed message, thrown when an assertion's NotOnOrAfter is at or before the
 * current UTC time minus five minutes; the cid overload carries the logged warning id.
 */
namespace PRIVITIA.Welfare.Common.SAML.Entities
{
    public class DateOnOrAfterConditionException : CommonException
    {
        private const string DateOnOrAfterMessage = "Current time is on or after assertion NotOnOrAfter in SAML response";

        /// <inheritdoc />
        public DateOnOrAfterConditionException() : base(DateOnOrAfterMessage) { }

        /// <inheritdoc />
        public DateOnOrAfterConditionException(string cid) : base(DateOnOrAfterMessage, cid) { }
    }
}
