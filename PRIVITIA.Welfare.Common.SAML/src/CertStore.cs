/*
 * Implements ICertStore by passing each thumbprint lookup straight to X509Helper and returning the
 * certificate it gives back.
 */
using System.Security.Cryptography.X509Certificates;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.SAML
{
    public class CertStore : ICertStore
    {
        public X509Certificate2 GetCertificateByThumbprint(string thumbprint)
        {
            return X509Helper.GetCertificateByThumbprint(thumbprint);
        }
    }
}
