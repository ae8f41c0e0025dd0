/*
 * Describes the local service provider: its entity ID, the thumbprints of its signing, phase-in
 * and encryption certificates, and certificate lookup by thumbprint. Signing code gets its
 * certificate by passing X509SigningCertificateThumbPrint to GetCertificateByThumbprint.
 */
namespace PRIVITIA.Welfare.Common.SAML;

using System.Security.Cryptography.X509Certificates;
using System.Xml;

/// <summary>
/// Interface to SamlSpMetadata
/// </summary>
public interface ISamlSpMetadata
{
    XmlDocument Serialized { get; }
    string EntityId { get; }
    string X509SigningCertificateThumbPrint { get; }
    string X509SigningPhaseInCertificateThumbPrint { get; }
    string X509EncryptionCertificateThumbPrint { get; }
    string HttpPostAssertionConsumerUrl { get; }

    string HttpPostBinding { get; }

    X509Certificate2 GetCertificateByThumbprint(string thumbPrint);

    XmlDocument GetSignedDocument();
}
