/*
 * Feeds the SAML classes identity-provider input with parts missing and checks what they make of
 * it. Metadata builds an EntitiesDescriptor holding one IdP entity with one SSO service, and
 * splices in whatever key descriptor a test wants. Entity lookup and certificate reading happen
 * only when the properties are read, so each test reads them inside the throw check.
 */
using System;
using System.Security;
using System.Text;
using System.Xml;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.SAML;
using PRIVITIA.Welfare.Common.SAML.Entities;

namespace PRIVITIA.Welfare.Common.SAML.Tests
{
    /// <summary>
    /// What the identity provider sends that lacks an optional part: a logout request without a
    /// session index, metadata without the wanted entity or with an empty certificate.
    /// </summary>
    [TestClass]
    public class SamlIdpInputTest
    {
        static XmlDocument Metadata(string keyDescriptor)
        {
            var doc = new XmlDocument();
            // The entityID here is the one the positive case asks for.
            doc.LoadXml("<md:EntitiesDescriptor xmlns:md='urn:oasis:names:tc:SAML:2.0:metadata' xmlns:ds='http://www.w3.org/2000/09/xmldsig#'>" +
                "<md:EntityDescriptor entityID='https://idp.example'><md:IDPSSODescriptor protocolSupportEnumeration='urn:oasis:names:tc:SAML:2.0:protocol'>" +
                keyDescriptor + "<md:SingleSignOnService Binding='urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST' Location='https://idp.example/sso'/>" +
                "</md:IDPSSODescriptor></md:EntityDescriptor></md:EntitiesDescriptor>");
            return doc;
        }

        [TestMethod]
        public void LogoutRequestWithoutSessionIndexHasNone()
        {
            var xml = "<samlp:LogoutRequest xmlns:samlp='urn:oasis:names:tc:SAML:2.0:protocol' xmlns:saml='urn:oasis:names:tc:SAML:2.0:assertion'" +
                " ID='lr1' Version='2.0' IssueInstant='" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "'>" +
                "<saml:Issuer>https://idp.example</saml:Issuer><saml:NameID>_n42</saml:NameID></samlp:LogoutRequest>";

            // Only the base64 text is supplied; no IdP metadata is passed.
            var received = new SamlLogoutRequest(null, null, Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)), false);

            Assert.AreEqual("lr1", received.Id);
            // A request without a SessionIndex element gives null, not an empty string.
            Assert.IsNull(received.SessionIndex);
        }

        [TestMethod]
        public void EntityIdMissingFromTheMetadataIsASecurityError()
        {
            // Building with an entity ID absent from the document succeeds; only reading
            // IdpSsoDescriptor throws.
            var metadata = new SamlIdpMetadata(new SamlIdpMetadataConfig(), "https://other.example", Metadata(""));

            Assert.ThrowsExactly<SecurityException>(() => metadata.IdpSsoDescriptor);
            // The same document with the matching entity ID yields a descriptor, so the failure
            // above comes from the ID alone.
            Assert.IsNotNull(new SamlIdpMetadata(new SamlIdpMetadataConfig(), "https://idp.example", Metadata("")).IdpSsoDescriptor);
        }

        [TestMethod]
        public void EmptyCertificateIsSkippedAndReportedMissing()
        {
            var metadata = new SamlIdpMetadata(new SamlIdpMetadataConfig(), "", Metadata(
                "<md:KeyDescriptor use='signing'><ds:KeyInfo><ds:X509Data><ds:X509Certificate/></ds:X509Data></ds:KeyInfo></md:KeyDescriptor>"));

            var x = Assert.ThrowsExactly<SecurityException>(() => metadata.SigningCert);
            // The empty element counts as a missing certificate, reported as a SecurityException
            // rather than a parse error.
            StringAssert.Contains(x.Message, "Cert for signing is missing");
        }
    }
}
