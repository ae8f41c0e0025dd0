/*
 * Preset channel factories that authenticate with a client certificate over HTTPS, given either a
 * thumbprint or a certificate object. Both wrap ChannelFactory with a binding whose transport
 * credential type is Certificate. They default to ExternalBindingConfigurator, which leaves the
 * binding as built. The security-header variant also adds a security-header behavior built from
 * the same certificate.
 */
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class ClientCertificateChannelFactory : ConfiguredChannelFactory<BasicHttpsClientCertificateBinding>
    {
        /// <summary>
        /// ChannelFactory attaches the certificate or thumbprint only when authenticationScheme is
        /// TrustedTransport; with any other scheme they are not used.
        /// </summary>
        public ClientCertificateChannelFactory(
            AuthenticationScheme authenticationScheme, string certificateThumbprint,
            IBindingConfigurator bindingConfigurator = null)
            : base(new ChannelFactory<BasicHttpsClientCertificateBinding>(
                authenticationScheme, insecureBinding: false, bindingConfigurator: bindingConfigurator ?? new ExternalBindingConfigurator(),
                certificateThumbprint: certificateThumbprint, certificate: null, securityHeader: false))
        {
        }

        public ClientCertificateChannelFactory(
            AuthenticationScheme authenticationScheme, X509Certificate2 certificate,
            IBindingConfigurator bindingConfigurator = null)
            : base(new ChannelFactory<BasicHttpsClientCertificateBinding>(
                authenticationScheme, false, bindingConfigurator: bindingConfigurator ?? new ExternalBindingConfigurator(),
                certificateThumbprint: null, certificate: certificate, securityHeader: false))
        {
        }
    }
	
	/// <summary>
    /// SFIAuthenticationPolicy requires binding with ClientCredentialType set to certificate.
	/// Use this inside the SFI SFIAuthenticationPolicy,
    /// otherwise you probably want to use any other client certificate channel factory instead.
    /// </summary>
    public class SecurityHeaderAndCertificateChannelFactory : ConfiguredChannelFactory<SuomiFiBinding>
    {
        /// <summary>
        /// The scheme is fixed to TrustedTransport, so the certificate becomes the client
        /// certificate and is also passed to the security-header behavior.
        /// </summary>
        public SecurityHeaderAndCertificateChannelFactory(X509Certificate2 certificate)
            : base(new ChannelFactory<SuomiFiBinding>(AuthenticationScheme.TrustedTransport, false, bindingConfigurator: new ExternalBindingConfigurator(), certificateThumbprint: null, certificate: certificate, securityHeader: true))
        {
        }
    }
}
