/*
 * HTTPS binding that also requires the client to authenticate with an X.509 certificate at the
 * transport level.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class BasicHttpsClientCertificateBinding : BasicHttpsBinding
    {
        public BasicHttpsClientCertificateBinding()
        {
            Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
        }
    }
}
