/*
 * Exception with a fixed message, thrown when an assertion's NotBefore lies after the current UTC
 * time plus five minutes; the cid overload carries the logged warning id.
 */
namespace PRIVITIA.Welfare.Common.SAML.Entities
{
    public class DateBeforeConditionException : CommonException
    {
        private const string DateBeforeMessage = "Current time is before assertion NotBefore in SAML response";

        /// <inheritdoc />
        public DateBeforeConditionException() : base(DateBeforeMessage) { }

        /// <inheritdoc />
        public DateBeforeConditionException(string cid) : base(DateBeforeMessage, cid) { }
    }
}
