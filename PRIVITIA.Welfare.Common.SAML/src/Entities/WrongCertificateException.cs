using System;

namespace PRIVITIA.Welfare.Common.SAML.Entities
{
    /// <summary>
    /// Represents an exception that is thrown when a certificate is invalid or incorrect.
    /// </summary>
    public class WrongCertificateException : CommonException
    {
        /// <summary>
        /// Public constructor of the WrongCertificateException class with the specified message and Correlation ID.
        /// </summary>
        /// <param name="msg">Exception message.</param>
        /// <param name="cid">Correlation ID.</param>
        public WrongCertificateException(string msg, string cid) : base(msg, cid)
        {
        }
    }
}
