using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    /// <summary>
    /// SFIAuthenticationPolicy requires binding with ClientCredentialType set to certificate.
    /// </summary>
    public class SuomiFiBinding : BasicHttpBinding
    {
        public SuomiFiBinding()
            : base(BasicHttpSecurityMode.Transport)
        {
            Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
        }
    }
}
