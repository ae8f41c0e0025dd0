/*
 * Declares a CommonException subclass that passes its message and cid unchanged to the base
 * constructor.
 */
namespace PRIVITIA.Welfare.Common.SAML.Entities
{
    public class InvalidSignatureException : CommonException
    {
        public InvalidSignatureException(string message, string cid) : base(message, cid)
        {
        }
    }
}
