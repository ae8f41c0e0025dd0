/*
 * Lets code that only needs a certificate's hash depend on IX509Certificate instead of on
 * X509Certificate2 directly. The constructor rejects null, so every later call works on a real
 * certificate.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Wrapper around <see cref="X509Certificate2"/> that implements <see cref="IX509Certificate"/>,
    /// allowing it to be mocked in unit tests.
    /// </summary>
    public class X509Certificate2Wrapper : IX509Certificate
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so the wrapper always reports the same
        /// certificate.
        /// </summary>
        private readonly X509Certificate2 _certificate;

        /// <param name="certificate">The certificate to wrap. Must not be null.</param>
        /// <exception cref="ArgumentNullException"><paramref name="certificate"/> is null.</exception>
        public X509Certificate2Wrapper(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            _certificate = certificate;
        }

        /// <summary>
        /// See <see cref="IX509Certificate.GetCertHash"/>.
        /// </summary>
        public byte[] GetCertHash()
        {
            // Forwards to X509Certificate.GetCertHash, which gives the certificate's SHA-1 hash as
            // a byte array.
            return _certificate.GetCertHash();
        }
    }
}
