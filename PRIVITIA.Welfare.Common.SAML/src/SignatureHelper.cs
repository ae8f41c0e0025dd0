using PRIVITIA.Welfare.Common.Diagnostics;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Deployment.Internal.CodeSigning;

namespace PRIVITIA.Welfare.Common.SAML
{
    public static class SignatureHelper
    {
        /// <summary>
        /// Creates an XML digital signature and returns an element containing an XML document representation
        /// of the newly created digital signature.
        /// </summary>
        /// <param name="doc">The XML document to sign.</param>
        /// <param name="cert">Provides the signing key material and accompanying key data.</param>
        /// <returns>Returns an element containing an XML document representation of the SignedXml object.</returns>
        public static XmlElement CreateXmlDigitalSignature(XmlDocument doc, X509Certificate2 cert, bool excludeKeyInfo)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (doc.DocumentElement == null)
            {
                throw new ArgumentException("doc.DocumentElement is null");
            }

            if (cert == null)
            {
                throw new ArgumentNullException(nameof(cert));
            }

            // Override AddAlgorithm: Algorithm Does not support SHA-256, throws InvalidCastException("Unexpected element '<DigestMethod Algorithm="http://www.w3.org/2001/04/xmlenc#sha256"/>' found in Reference node.")
            RegisterRsaSha256();
            SignedXml signedXml = new SignedXml(doc);
            signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;

            try
            {
                signedXml.SigningKey = cert.GetRSAPrivateKey();
            }
            catch (CryptographicException e)
            {
                var log = new SecurityLog("SAML", string.Empty);
                log.AddInformation("KeyAlgorithm", cert.GetKeyAlgorithm());
                log.AddInformation("KeyAlgorithmParameters", cert.GetKeyAlgorithmParametersString());
                log.ReportError($"Failed to get PrivateKey from provided certificate {cert.Thumbprint} due to: { e.Message}", e);
                throw;
            }
            
            Reference reference = new Reference();
            StringBuilder stringBuilder = new StringBuilder("#");
            stringBuilder.Append(doc.DocumentElement?.GetAttribute("ID"));
            reference.Uri = stringBuilder.ToString();
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            signedXml.AddReference(reference);

            if(!excludeKeyInfo) {
                KeyInfo keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(cert));
                signedXml.KeyInfo = keyInfo;
            }

            signedXml.ComputeSignature();
            return signedXml.GetXml();
        }

        /// <summary>
        /// Registers .NET's description of rsa-sha256 with CryptoConfig. Mono has no
        /// RSAPKCS1SHA256SignatureDescription, and its CryptoConfig maps rsa-sha256 by itself, so
        /// there the type is never touched (kept in its own method, which Mono then never compiles).
        /// </summary>
        internal static void RegisterRsaSha256()
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                AddRsaSha256Algorithm();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AddRsaSha256Algorithm()
        {
            CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
        }
    }

    class VoidXmlResolver : XmlResolver  // derive from XmlResolver
    {
        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        { return null; }  // return nothing to read

        public override System.Net.ICredentials Credentials
        { set { } }  // do nothing with credentials; unnecessary since we're returning nothing
    }
}
