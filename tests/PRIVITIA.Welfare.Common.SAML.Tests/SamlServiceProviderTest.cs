/*
 * Drives the SAML service provider through sign-in and logout against an identity provider whose
 * metadata, certificates and responses the test builds itself. Setup makes three self-signed
 * certificates with openssl, writes a meta configuration file naming the federation profile and SP
 * entity, and points ConfigurationManager at it. Store serves the SP and IdP certificates by
 * thumbprint. Sso ties a SamlWebBrowserSso to that profile and to IdP metadata carrying the IdP
 * certificate. IdpResponse produces signed responses, and SignedBy checks a document's signature
 * against a chosen certificate. Every helper reads the static certificates and domain, so all of
 * them depend on Setup having run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.SAML;
using PRIVITIA.Welfare.Common.SAML.Entities;

namespace PRIVITIA.Welfare.Common.SAML.Tests
{
    /// <summary>
    /// The service provider against an identity provider played by the test: its metadata and its
    /// signing certificate are made here, and so are the responses it sends.
    /// </summary>
    [TestClass]
    public class SamlServiceProviderTest
    {
        const string Profile = "Actor_Client";
        const string SpEntityId = "https://sp.example/saml";
        const string IdpPost = "https://idp.example/sso/post";
        const string IdpRedirect = "https://idp.example/sso/redirect";
        const string IdpLogout = "https://idp.example/slo";

        /// <summary>
        /// Created once per class by Setup; _otherCert appears in no metadata and Store never
        /// serves it, so signatures made with it cannot match.
        /// </summary>
        static X509Certificate2 _spCert, _idpCert, _otherCert;
        static string _domain, _directory;

        class Store : ICertStore
        {
            /// <summary>
            /// Thumbprints compare case-insensitively; First throws for any thumbprint other than
            /// the SP or IdP certificate.
            /// </summary>
            public X509Certificate2 GetCertificateByThumbprint(string thumbprint) =>
                new[] { _spCert, _idpCert }.First(c => c.Thumbprint.Equals(thumbprint, StringComparison.OrdinalIgnoreCase));
        }

        [ClassInitialize]
        public static void Setup(TestContext context)
        {
            // A unique directory under temp holds keys, certificates and the meta file; Cleanup
            // deletes it recursively.
            _directory = Path.Combine(Path.GetTempPath(), "samltest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            _spCert = MakeCertificate("sp");
            _idpCert = MakeCertificate("idp");
            _otherCert = MakeCertificate("other");
            var meta = Path.Combine(_directory, "meta.xml");
            // The meta file gives the allowed profile name, the SP entity ID and the SP
            // certificate thumbprint, and one POST assertion consumer service. It also gives the
            // IdP metadata URI and maps PersonId, FirstName and LastName to the attribute friendly
            // names the responses use.
            File.WriteAllText(meta, "<Meta><Common><Services><SysLog><SysLogServiceUri>file://dev/null</SysLogServiceUri></SysLog></Services>" +
                "<Web><IDP><Federation><AllowedFederationProfileList><AllowedFederationProfile><Name>" + Profile + "</Name></AllowedFederationProfile></AllowedFederationProfileList>" +
                "<AutheticationContextClassProfileList><AutheticationContextClassProfile><Name>Default</Name><SamlAuthenticationMethodList><SamlAuthenticationMethod><Key>PasswordProtectedTransport</Key><Loa>2</Loa></SamlAuthenticationMethod></SamlAuthenticationMethodList></AutheticationContextClassProfile></AutheticationContextClassProfileList>" +
                "<ProfileList><FederationProfile><Name>" + Profile + "</Name>" +
                "<SAMLSPMetadataConfig><EntityID>" + SpEntityId + "</EntityID><EntityIDStatic>true</EntityIDStatic><CertificateThumbprint>" + _spCert.Thumbprint + "</CertificateThumbprint>" +
                "<AssertionConsumerServiceList><AssertionConsumerService><AssertionConsumerServiceUrl>https://sp.example/acs</AssertionConsumerServiceUrl><AssertionConsumerBinding>urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST</AssertionConsumerBinding></AssertionConsumerService></AssertionConsumerServiceList></SAMLSPMetadataConfig>" +
                "<SAMLIDPMetadataConfig><IdpMetadataUri>https://idp.example/metadata</IdpMetadataUri></SAMLIDPMetadataConfig>" +
                "<SAMLUserResponseAttributes><PersonId>personId</PersonId><FirstName>givenName</FirstName><LastName>sn</LastName></SAMLUserResponseAttributes>" +
                "</FederationProfile></ProfileList></Federation></IDP></Web></Common></Meta>");
            ConfigurationManager.MetaServiceLocal = null;
            // A file URI makes ConfigurationManager read this meta file;
            // SamlConfigurationHelper.Reset is called only after the switch.
            ConfigurationManager.MetaServiceUri = new Uri(meta);
            SamlConfigurationHelper.Reset();
            // The system domain is the domain for every SSO and metadata object in these tests.
            _domain = ConfigurationManager.SystemDomainId;
        }

        [ClassCleanup]
        public static void Cleanup()
        {
            ConfigurationManager.MetaServiceLocal = null;
            Directory.Delete(_directory, true);
        }

        static X509Certificate2 MakeCertificate(string cn)
        {
            var key = Path.Combine(_directory, cn + ".key");
            var crt = Path.Combine(_directory, cn + ".crt");
            var pfx = Path.Combine(_directory, cn + ".pfx");
            // A 2048-bit RSA key and a self-signed certificate for the given CN, valid for two
            // days.
            Run("req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=" + cn + " -keyout " + key + " -out " + crt);
            // Bundles key and certificate as a PFX, with SHA1-3DES key and certificate encryption
            // and a SHA1 MAC chosen explicitly.
            Run("pkcs12 -export -inkey " + key + " -in " + crt + " -out " + pfx + " -passout pass:test -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            return new X509Certificate2(pfx, "test", X509KeyStorageFlags.Exportable);
        }

        static void Run(string arguments)
        {
            // Runs openssl from PATH. Stderr is read in full before WaitForExit, so a full pipe
            // cannot stall the process, and a non-zero exit fails the test showing that output.
            var openssl = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true });
            var error = openssl.StandardError.ReadToEnd();
            openssl.WaitForExit();
            Assert.AreEqual(0, openssl.ExitCode, error);
        }

        static SamlIdpMetadata IdpMetadata()
        {
            var doc = new XmlDocument();
            // One signing key (the IdP certificate), a POST logout service, and SSO services for
            // POST and Redirect; the tests expect these as HttpPostAddress, HttpRedirectAddress
            // and the logout address.
            doc.LoadXml("<md:EntityDescriptor xmlns:md='urn:oasis:names:tc:SAML:2.0:metadata' xmlns:ds='http://www.w3.org/2000/09/xmldsig#' entityID='https://idp.example'>" +
                "<md:IDPSSODescriptor protocolSupportEnumeration='urn:oasis:names:tc:SAML:2.0:protocol'><md:KeyDescriptor use='signing'><ds:KeyInfo><ds:X509Data><ds:X509Certificate>" +
                Convert.ToBase64String(_idpCert.RawData) + "</ds:X509Certificate></ds:X509Data></ds:KeyInfo></md:KeyDescriptor>" +
                "<md:SingleLogoutService Binding='urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST' Location='" + IdpLogout + "'/>" +
                "<md:SingleSignOnService Binding='urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST' Location='" + IdpPost + "'/>" +
                "<md:SingleSignOnService Binding='urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect' Location='" + IdpRedirect + "'/>" +
                "</md:IDPSSODescriptor></md:EntityDescriptor>");
            return new SamlIdpMetadata(new SamlIdpMetadataConfig(), "", doc);
        }

        /// <summary>
        /// Each call builds a new SSO object; the fifth argument is null here, and the replay test
        /// passes a shared cache in its place.
        /// </summary>
        static SamlWebBrowserSso Sso() => new SamlWebBrowserSso(_domain, Profile, new SamlContext(new Store()), null, null, IdpMetadata());

        static bool SignedBy(XmlDocument doc, X509Certificate2 cert)
        {
            // Loads the first ds:Signature element. CheckSignature(cert, true) checks only the
            // signature value against that certificate's key, without chain validation, so it
            // returns false for any other certificate.
            var signed = new SignedXml(doc);
            signed.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            return signed.CheckSignature(cert, true);
        }

        /// <summary>A Response as the IdP sends it, signed with the given certificate, base64.</summary>
        static string IdpResponse(X509Certificate2 signer, Func<string, string> tamper = null)
        {
            var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            var doc = new XmlDocument { PreserveWhitespace = true };
            // The Response and Assertion IDs come from new GUIDs, so no two responses share an ID.
            // Conditions run from a minute before to five minutes after now, so the response is
            // valid when consumed at once. InResponseTo, the NameID, SessionIndex s77 and the
            // attributes are what the tests read back.
            doc.LoadXml("<samlp:Response xmlns:samlp='urn:oasis:names:tc:SAML:2.0:protocol' xmlns:saml='urn:oasis:names:tc:SAML:2.0:assertion' xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'" +
                " ID='r" + Guid.NewGuid().ToString("N") + "' InResponseTo='id123' Version='2.0' IssueInstant='" + now + "' Destination='https://sp.example/acs'>" +
                "<saml:Issuer>https://idp.example</saml:Issuer><samlp:Status><samlp:StatusCode Value='urn:oasis:names:tc:SAML:2.0:status:Success'/></samlp:Status>" +
                "<saml:Assertion ID='a" + Guid.NewGuid().ToString("N") + "' Version='2.0' IssueInstant='" + now + "'><saml:Issuer>https://idp.example</saml:Issuer>" +
                "<saml:Subject><saml:NameID Format='urn:oasis:names:tc:SAML:2.0:nameid-format:transient'>_n42</saml:NameID></saml:Subject>" +
                "<saml:Conditions NotBefore='" + DateTime.UtcNow.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ssZ") + "' NotOnOrAfter='" + DateTime.UtcNow.AddMinutes(5).ToString("yyyy-MM-ddTHH:mm:ssZ") + "'/>" +
                "<saml:AuthnStatement AuthnInstant='" + now + "' SessionIndex='s77'><saml:AuthnContext><saml:AuthnContextClassRef>urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport</saml:AuthnContextClassRef></saml:AuthnContext></saml:AuthnStatement>" +
                "<saml:AttributeStatement>" +
                "<saml:Attribute Name='urn:oid:1.2.752.29.4.13' FriendlyName='personId'><saml:AttributeValue xsi:type='xs:string'>191212121212</saml:AttributeValue></saml:Attribute>" +
                "<saml:Attribute Name='urn:oid:2.5.4.42' FriendlyName='givenName'><saml:AttributeValue xsi:type='xs:string'>Tolvan</saml:AttributeValue></saml:Attribute>" +
                "<saml:Attribute Name='urn:oid:2.5.4.4' FriendlyName='sn'><saml:AttributeValue>Tolvansson</saml:AttributeValue></saml:Attribute>" +
                "</saml:AttributeStatement></saml:Assertion></samlp:Response>");
            // Signs the whole document, then imports the signature and inserts it after the first
            // child, the Issuer, where the SAML schema places it.
            var signature = SignatureHelper.CreateXmlDigitalSignature(doc, signer, false);
            var issuer = doc.DocumentElement.FirstChild;
            doc.DocumentElement.InsertAfter(doc.ImportNode(signature, true), issuer);
            var xml = doc.OuterXml;
            // tamper edits the serialized signed XML, so any change it makes leaves the signature
            // no longer matching the content.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(tamper == null ? xml : tamper(xml)));
        }

        /// <summary>Full verification but the replay check, which has its own test.</summary>
        static SamlResponseVerification Verification => SamlResponseVerification.Full & ~SamlResponseVerification.Replay;

        [TestMethod]
        public void AuthnRequestByPostIsSignedForTheProfile()
        {
            var sso = Sso();
            // Passing true yields ForceAuthn="true" in the XML, as asserted below; the redirect
            // test passes null and the attribute is absent there.
            var request = sso.CreateSamlPostAuthnRequest(true);
            var html = request.CreateSamlAuthnDoc(true, sso.HttpPostAddress, "returnUrl=%2Fstart");

            StringAssert.Contains(html, "action=\"" + IdpPost + "\"");
            // The SAMLRequest hidden field holds the base64 of the signed XML; the capture stops
            // at the closing quote.
            var b64 = Regex.Match(html, "name=\"SAMLRequest\" value=\"([^\"]+)\"").Groups[1].Value;
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(b64)));
            Assert.AreEqual("AuthnRequest", doc.DocumentElement.LocalName);
            Assert.AreEqual(request.Id, doc.DocumentElement.GetAttribute("ID"));
            Assert.AreEqual(IdpPost, doc.DocumentElement.GetAttribute("Destination"));
            Assert.AreEqual("true", doc.DocumentElement.GetAttribute("ForceAuthn"));
            Assert.AreEqual("https://sp.example/acs", doc.DocumentElement.GetAttribute("AssertionConsumerServiceURL"));
            Assert.AreEqual(SpEntityId, doc.GetElementsByTagName("Issuer", "urn:oasis:names:tc:SAML:2.0:assertion")[0].InnerText);
            // Signed with the SP certificate the meta file names by thumbprint; the IdP
            // certificate check is the negative control.
            Assert.IsTrue(SignedBy(doc, _spCert));
            Assert.IsFalse(SignedBy(doc, _idpCert));
        }

        [TestMethod]
        public void AuthnRequestByRedirectCarriesAQuerySignature()
        {
            var sso = Sso();
            var request = sso.CreateSamlRedirectAuthnRequest(null);
            var url = new Uri(request.CreateSamlUrl(sso.HttpRedirectAddress, SamlSpMetadataConfig.Create(_domain, Profile), new Store(), "state"));

            Assert.AreEqual(IdpRedirect, url.GetLeftPart(UriPartial.Path));
            var query = url.Query.TrimStart('?');
            // The signed text is the raw, still URL-encoded query up to "&Signature=", not the XML
            // itself.
            var signed = query.Substring(0, query.IndexOf("&Signature=", StringComparison.Ordinal));
            var parameters = HttpUtility.ParseQueryString(query);
            Assert.AreEqual("state", parameters["RelayState"]);
            Assert.AreEqual("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", parameters["SigAlg"]);
            using (var rsa = _spCert.GetRSAPublicKey())
            {
                // RSA with SHA-256 and PKCS#1 v1.5 padding, matching the SigAlg value asserted
                // above.
                Assert.IsTrue(rsa.VerifyData(Encoding.UTF8.GetBytes(signed), Convert.FromBase64String(parameters["Signature"]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
            // The redirect binding carries the request raw-deflated without a zlib header and
            // base64-encoded, which DeflateStream reads directly.
            using (var inflate = new DeflateStream(new MemoryStream(Convert.FromBase64String(parameters["SAMLRequest"])), CompressionMode.Decompress))
            {
                var doc = new XmlDocument();
                doc.Load(inflate);
                Assert.AreEqual(IdpRedirect, doc.DocumentElement.GetAttribute("Destination"));
                // GetAttribute returns "" for an absent attribute, so the null argument leaves
                // ForceAuthn out.
                Assert.AreEqual("", doc.DocumentElement.GetAttribute("ForceAuthn"));
            }
        }

        [TestMethod]
        public void SignedResponseIsConsumedIntoUserInfo()
        {
            var sso = Sso();
            // Verification leaves out the replay check, so each test can consume a new response
            // without a shared cache.
            sso.LoadSamlAuthnResponse(IdpResponse(_idpCert), Verification);
            var assertion = sso.SamlAssertion;

            // PersonId is mapped to personId in the meta file; FirstName and LastName come back
            // through the optional attributes under their configured names.
            Assert.AreEqual("191212121212", assertion.GetUserInfo("personId"));
            Assert.AreEqual("_n42", assertion.NameId.Value);
            Assert.AreEqual("s77", assertion.SessionIndex);
            var optional = SamlConfigurationHelper.GetAllOptionalAttributesForFederationProfile(null, _domain, assertion, Profile);
            Assert.AreEqual("Tolvan", optional["FirstName"]);
            Assert.AreEqual("Tolvansson", optional["LastName"]);
            Assert.IsTrue(assertion.TryGetAuthenticationType(out var method));
            Assert.AreEqual("urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport", method);
            // Asking for an attribute the response lacks throws rather than returning null.
            Assert.ThrowsExactly<SamlAttributeNotFoundException>(() => assertion.GetUserInfo("mail"));
        }

        [TestMethod]
        public void ResponseWithAChangedAttributeIsRefusedOnItsSignature()
        {
            // The change is made after signing, so the digest no longer matches:
            // InvalidSignatureException.
            var tampered = IdpResponse(_idpCert, xml => xml.Replace(">Tolvan<", ">Mallory<"));

            Assert.ThrowsExactly<InvalidSignatureException>(() => Sso().LoadSamlAuthnResponse(tampered, Verification));
        }

        [TestMethod]
        public void ResponseSignedByAnotherCertificateIsRefused()
        {
            // The signature is intact but made with a certificate absent from the IdP metadata,
            // which gives a different exception than tampered content.
            Assert.ThrowsExactly<WrongCertificateException>(() => Sso().LoadSamlAuthnResponse(IdpResponse(_otherCert), Verification));
        }

        [TestMethod]
        public void ReplayedResponseIsRefused()
        {
            // One cache shared by two SSO objects; the first load uses the default verification
            // and records the response, so loading the same base64 again counts as a replay.
            var cache = new PRIVITIA.Welfare.Common.Web.MemoryCacheWrap();
            var response = IdpResponse(_idpCert);
            new SamlWebBrowserSso(_domain, Profile, new SamlContext(new Store()), null, cache, IdpMetadata()).LoadSamlAuthnResponse(response);

            Assert.ThrowsExactly<RequestReplayException>(() =>
                new SamlWebBrowserSso(_domain, Profile, new SamlContext(new Store()), null, cache, IdpMetadata()).LoadSamlAuthnResponse(response));
        }

        [TestMethod]
        public void AuthnRequestCarriesTheIdPortenOnBehalfOfExtension()
        {
            var request = Sso().CreateSamlPostAuthnRequest(null);
            var extension = new XmlDocument();
            // Disposing the writer completes the serialized element before it is looked up.
            using (var writer = extension.CreateNavigator().AppendChild())
            {
                new System.Xml.Serialization.XmlSerializer(typeof(IDPortenExtensions)).Serialize(writer, new IDPortenExtensions { OnBehalfOf = "991825827" });
            }
            // The OnBehalfOf element is taken out of the serialized wrapper and added on its own.
            request.AddExtension((XmlElement)extension.GetElementsByTagName("OnBehalfOf")[0]);

            var doc = request.GetXml(IdpPost, false, true);
            var onBehalfOf = doc.GetElementsByTagName("OnBehalfOf", "https://idporten.difi.no/idporten-extensions")[0];
            Assert.AreEqual("991825827", onBehalfOf.InnerText);
            // The element sits inside Extensions and the signature still verifies, so the
            // extension is in place before signing.
            Assert.AreEqual("Extensions", onBehalfOf.ParentNode.LocalName);
            Assert.IsTrue(SignedBy(doc, _spCert));
        }

        [TestMethod]
        public void SpMetadataIsSignedAndNamesTheConsumerService()
        {
            // SP metadata built from the same profile configuration, signed with the SP key, and
            // carrying that certificate's raw data in base64.
            var metadata = new SamlSpMetadata(null, SamlSpMetadataConfig.Create(_domain, Profile), new Store(), _domain);
            var doc = metadata.GetSignedDocument();

            Assert.AreEqual(SpEntityId, doc.DocumentElement.GetAttribute("entityID"));
            var acs = (XmlElement)doc.GetElementsByTagName("AssertionConsumerService", "urn:oasis:names:tc:SAML:2.0:metadata")[0];
            Assert.AreEqual("https://sp.example/acs", acs.GetAttribute("Location"));
            Assert.AreEqual(Convert.ToBase64String(_spCert.RawData), doc.GetElementsByTagName("X509Certificate", SignedXml.XmlDsigNamespaceUrl)[0].InnerText);
            Assert.IsTrue(SignedBy(doc, _spCert));
        }

        [TestMethod]
        public void LogoutRequestIsBuiltForTheSignedInUser()
        {
            var sso = Sso();
            // The signed-in user's identity, NameID format and SAML session index; the request is
            // built from these.
            var userInfo = new Dictionary<string, string>
            {
                { "Identity", "_n42" }, { "NameIdFormat", "urn:oasis:names:tc:SAML:2.0:nameid-format:transient" }, { "SAMLSessionIndex", "s77" }
            };
            var request = sso.CreateSamlPostLogoutRequest(userInfo);
            var doc = request.GetXml(sso.HttpPostRequestLogoutAddress, false, true);

            Assert.AreEqual("LogoutRequest", doc.DocumentElement.LocalName);
            Assert.AreEqual(IdpLogout, doc.DocumentElement.GetAttribute("Destination"));
            Assert.AreEqual("_n42", doc.GetElementsByTagName("NameID", "urn:oasis:names:tc:SAML:2.0:assertion")[0].InnerText);
            Assert.IsTrue(SignedBy(doc, _spCert));
            // Feeding the built request back as if received checks that it parses against the IdP
            // metadata and keeps its ID and session index.
            var received = new SamlLogoutRequest(null, IdpMetadata(), Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.OuterXml)), false);
            Assert.AreEqual("s77", received.SessionIndex);
            Assert.AreEqual(request.Id, received.Id);

            // The reply sets InResponseTo to the request's ID and is signed with the SP
            // certificate too.
            var answer = sso.GetSamlPostLogoutResponse(received).GetXml(IdpLogout, false, true);
            Assert.AreEqual("LogoutResponse", answer.DocumentElement.LocalName);
            Assert.AreEqual(request.Id, answer.DocumentElement.GetAttribute("InResponseTo"));
            Assert.IsTrue(SignedBy(answer, _spCert));
        }
    }
}
