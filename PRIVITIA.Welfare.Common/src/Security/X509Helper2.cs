/*
 * Exposes the static X509Helper operations through the IX509Helper2 instance interface so callers
 * can substitute them. Each call passes its arguments straight through and holds no state between
 * calls.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Default implementation of <see cref="IX509Helper2"/> that delegates to the static
    /// <see cref="X509Helper"/> helper class.
    /// </summary>
    public class X509Helper2 : IX509Helper2
    {
        /// <summary>
        /// See <see cref="IX509Helper2.AssertValid"/>.
        /// </summary>
        public void AssertValid(X509Certificate2 cert, IEnumerable<string> validIssuers)
        {
            // A new X509Helper is built around the certificate on every call. Nothing is caught
            // here, so any exception it raises reaches the caller unchanged.
            new X509Helper(cert).AssertValid(validIssuers);
        }

        /// <summary>
        ///     Gets a subject name property value from the certificate.
        /// </summary>
        /// <param name="cert">The certificate.</param>
        /// <param name="property">The property name.</param>
        /// <returns>
        ///     The property value, or empty string if it does not exist in the certificate subject.
        /// </returns>
        public string GetSubjectProperty(X509Certificate2 cert, string property)
        {
            // Only the certificate's Subject string is passed on. The arguments go in the reverse
            // order of this method's parameters: the property name first, then the subject.
            return X509Helper.GetSubjectProperty(property, cert.Subject);
        }
    }
}
