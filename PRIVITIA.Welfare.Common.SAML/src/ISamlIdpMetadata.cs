/*
 * Describes the identity provider: its entity ID, signing and encryption certificates, SSO and
 * logout endpoints for each binding, and the charset used to decode its messages. Logout requests
 * and responses take their Destination from the matching logout endpoint property.
 */
namespace PRIVITIA.Welfare.Common.SAML;

using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;


/// <summary>
/// Interface for SamlIdpMetadata
/// </summary>
public interface ISamlIdpMetadata
{
    XmlNode IdpSsoDescriptor { get; }

    string EntityId { get; }

    List<X509Certificate2> SigningCert { get; }

    X509Certificate2 EncryptionCert { get; }

    string HttpPostServiceUri { get; }

    string HttpRedirectServiceUri { get; }

    string HttpPostRequestLogoutServiceUri { get; }

    string HttpRedirectRequestLogoutServiceUri { get; }

    string HttpPostResponseLogoutServiceUri { get; }

    string HttpRedirectResponseLogoutServiceUri { get; }

    Encoding IdPCharset { get; }

    XmlDocument MetaData { get; }
}
