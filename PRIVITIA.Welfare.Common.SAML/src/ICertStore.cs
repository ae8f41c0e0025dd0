namespace PRIVITIA.Welfare.Common.SAML;

using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Interface for ICertStore
/// </summary>
public interface ICertStore
{
    X509Certificate2 GetCertificateByThumbprint(string thumbprint);
}
