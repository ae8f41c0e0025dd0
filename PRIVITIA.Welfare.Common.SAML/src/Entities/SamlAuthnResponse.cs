/*
 * Decodes, checks and parses an incoming base64 SAML 2.0 authentication response. The constructor
 * loads the XML (schema-validated when the flags ask for it, with an optional quirks pass) and
 * verifies a signature that sits directly on the Response. It then decrypts each
 * EncryptedAssertion in place and verifies every assertion signature, rejecting the document when
 * the response is unsigned and any assertion is unsigned too. The parsed Response is deserialized,
 * rejected unless its status is Success, and its assertions are replaced by the one reached
 * through the signature's Reference. A static schema set and namespace manager, built once, serve
 * all validation and XPath queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using SAML2.Assertions;
using SAML2.Protocols;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common.Diagnostics;


namespace PRIVITIA.Welfare.Common.SAML.Entities
{
    /// <summary>
    /// An instance exists only after the constructor has passed every check enabled by the
    /// verification flags, because each failed check throws; afterwards the object is only read.
    /// </summary>
    public class SamlAuthnResponse : SamlResponseBase
    {
        /// <summary>
        /// Schemas are used only when a load is asked to run with the Schema flag; they are filled
        /// once in the static constructor and shared by all instances.
        /// </summary>
        private static readonly XmlSchemaSet SamlResponseSchemaSet;
        /// <summary>
        /// Supplies the ds, xenc, saml and samlp prefixes that every XPath query in this class
        /// depends on.
        /// </summary>
        private static readonly XmlNamespaceManager SamlResponseNamespaceResolver;
        private readonly ISysLogBase _log;
        private readonly ISamlSpMetadata _spMetadata;
        private readonly SAML2.Protocols.ResponseType _response;
        private readonly SamlResponseVerification _verification;
        /// <summary>
        /// Namespaces in scope on the root element, filled by ParseSamlAuthnResponse; GetAssertion
        /// reads them to choose the XML Schema prefix, so they must be set before GetAssertion is
        /// called.
        /// </summary>
        private IDictionary<string, string> _namespaces;

        /// <summary>
        /// Compared in GetAssertion to tell whether the signed element is itself an Assertion or
        /// only contains one.
        /// </summary>
        private static readonly XName AssertionXName = (XNamespace)"urn:oasis:names:tc:SAML:2.0:assertion"+"Assertion";

        static SamlAuthnResponse()
        {
            // Registrere skjemaer for validering
            SamlResponseSchemaSet = new XmlSchemaSet
            {
                XmlResolver = new VoidXmlResolver()
            };
            // Each schema is registered under its own target namespace, so validation can resolve
            // elements from the encryption, signature, assertion and protocol namespaces.
            SamlResponseSchemaSet.Add("http://www.w3.org/2001/04/xmlenc#", SamlSchemas.CreateSchemaReader("xsd", "xenc-schema.xsd"));
            SamlResponseSchemaSet.Add("http://www.w3.org/2000/09/xmldsig#", SamlSchemas.CreateSchemaReader("xsd", "xmldsig-core-schema.xsd"));
            SamlResponseSchemaSet.Add("urn:oasis:names:tc:SAML:2.0:assertion", SamlSchemas.CreateSchemaReader("saml-2.0-os", "saml-schema-assertion-2.0.xsd"));
            SamlResponseSchemaSet.Add("urn:oasis:names:tc:SAML:2.0:protocol", SamlSchemas.CreateSchemaReader("saml-2.0-os", "saml-schema-protocol-2.0.xsd"));
            // An extension schema is added so that responses carrying those extension elements
            // still pass schema validation.
            SamlResponseSchemaSet.Add("https://idporten.difi.no/idporten-extensions", SamlSchemas.CreateSchemaReader("xsd", "IdPorten_OnBehalfOfExtension.xsd"));

            // Registrere navnerom for søking med XPath
            var namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            namespaceManager.AddNamespace("xenc", "http://www.w3.org/2001/04/xmlenc#");
            namespaceManager.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
            namespaceManager.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
            SamlResponseNamespaceResolver = namespaceManager;
        }

        /// <summary>
        /// The order matters: IdpMetadata must be set before LoadSamlResponse, which reads its
        /// charset and signing certificates, and loading must finish before parsing, which needs
        /// the signature element that loading returns.
        /// </summary>
        public SamlAuthnResponse(ISysLogBase log, ISamlIdpMetadata idpMetadata, ISamlSpMetadata spMetadata, string samlResponse, bool excludeKeyInfo, SamlResponseVerification verification = SamlResponseVerification.Full) : base(excludeKeyInfo)
        {
            _log = log;
            _spMetadata = spMetadata;
            _verification = verification;
            IdpMetadata = idpMetadata;

            // Laste SAML Response fra XML document
            XElement selector;
            // The selector is the first ds:Signature in the document after decryption;
            // ParseSamlAuthnResponse follows its Reference to decide which Assertion is exposed.
            var doc = LoadSamlResponse(samlResponse, out selector);

            // Parsere SAML Response
            _response = ParseSamlAuthnResponse(doc, selector);
        }

        public override string Id => _response.ID;

        public override string InResponseTo => _response.InResponseTo;

        /// <summary>
        /// After parsing, Items holds exactly one AssertionType (the signed one, appended last), so
        /// FirstOrDefault returns it; a response without any assertion throws instead of returning
        /// null.
        /// </summary>
        public AssertionType Assertion
        {
            get
            {
                AssertionType result = null;
                if (_response.Items != null)
                {
                    result = (AssertionType)_response.Items.FirstOrDefault(i => i is AssertionType);
                }
                if (result == null)
                {
                    throw new SecurityException("No Assertion found in SAML response, please contact SAML IDP vendor!");
                }
                return result;
            }
        }

        /// <summary>
        /// Reads the first AuthnStatement of the assertion and returns the first AuthnContext item
        /// whose text starts with the SAML classes prefix; when the assertion has no
        /// AuthnStatement, a fixed Unspecified class string is used instead. Each read goes through
        /// Assertion, so it throws when no assertion exists.
        /// </summary>
        public SamlAuthnContextClassRef AuthnContextClassRef
        {
            get
            {
                AuthnStatementType authnStatement = null;

                if (Assertion.Items != null)
                {
                    authnStatement = (AuthnStatementType)Assertion.Items.FirstOrDefault(i => i is AuthnStatementType);
                }

                if (authnStatement != null)
                {
                    // When no item matches, the as-cast yields null and that null is passed on to
                    // SamlAuthnContextClassRef unchanged.
                    var theUrn = authnStatement.AuthnContext.Items.FirstOrDefault(i => i.ToString().StartsWith("urn:oasis:names:tc:SAML:2.0:ac:classes")) as string;
                    return new SamlAuthnContextClassRef(theUrn, _log);
                }

                return new SamlAuthnContextClassRef("urn:oasis:names:tc:SAML:2_0:ac:classes:Unspecified", _log);
            }
        }

        /// <summary>
        /// Set only in the constructor, before any loading, because loading, signature checks and
        /// certificate comparison all read it.
        /// </summary>
        private ISamlIdpMetadata IdpMetadata { get; }

        /// <summary>
        /// The response is input only, so both writing members throw NotSupportedException.
        /// </summary>
        public override XmlDocument GetXml(string serviceUri, bool force, bool sign) => throw new NotSupportedException("An authentication response cannot be written as XML.");
        public override byte[] GetCompressedXml(string serviceUri, bool force) => throw new NotSupportedException("An authentication response cannot be written as compressed XML.");

        /// <summary>
        /// Returns the parsed object held by this instance, including the replaced Items array, so
        /// callers see the signed assertion.
        /// </summary>
        public StatusResponseType GetStatusResponse()
        {
            return _response;
        }

        /// <summary>
        /// Laste Response/Assertion
        /// </summary>
        /// <param name="samlResponseb64">Samlrespons som base64 streng.</param>
        /// <param name="signatureElement">Signature element som peker på det som er signert.</param>
        /// <returns>XDocument som inneholder SAML Authentication Response</returns>
        private XDocument LoadSamlResponse(string samlResponseb64, out XElement signatureElement)
        {
            // The helper receives the IdP charset and LoadSamlResponseFromBase64 as the loader to
            // call.
            XDocument doc = SamlDocHelper.SamlDocLoader(samlResponseb64, IdpMetadata.IdPCharset, LoadSamlResponseFromBase64);

            // Sertifkat må valideres mot godkjent liste
            var signatureResponseSigned = false;
            // Only the first Signature in the document counts as the response signature, and only
            // when its parent is the samlp:Response element itself.
            var expectedSignature = RetrieveSignature(doc);
            if (expectedSignature != null && IsResponse(expectedSignature.Parent))
            {
                signatureResponseSigned = true;
                VerifyCertificateAndSignature(doc, expectedSignature);
            }

            // The response signature is checked before this loop, because replacing each
            // EncryptedAssertion with its decrypted root changes the document that signature was
            // computed over.
            foreach (var encryptedAssertion in RetrieveEncryptedAssertions(doc))
            {
                _log.ReportDebug("Encrypted assertion found, decrypting");
                var decryptedAssertion = DecryptDocument(encryptedAssertion);
                encryptedAssertion.ReplaceWith(decryptedAssertion.Root);
                // The decrypted assertion XML is attached to the log context before the debug
                // report is written.
                _log.AddInformation("Assertion", decryptedAssertion.ToString());
                _log.ReportDebug("Information inside encrypted assertion"); // Will print into system log
            }

            var atLeastOneAssertionIsNotSigned = false;
            // The scan runs after decryption, so decrypted assertions are checked the same way as
            // assertions that arrived in clear.
            foreach (XNode assertion in RetrieveAssertions(doc))
            {
                var assertionSignature = RetrieveSignature(assertion);
                if (assertionSignature == null)
                {
                    atLeastOneAssertionIsNotSigned = true;
                }
                else
                {
                    VerifyCertificateAndSignature(doc, assertionSignature);
                }
            }
            // Example: an unsigned response with one signed and one unsigned assertion throws
            // here; a signed response with an unsigned assertion passes.
            if (!signatureResponseSigned && atLeastOneAssertionIsNotSigned)
            {
                throw new SecurityException("At leaset one unsigned assertion while response is unsigned.");
            }

            // If the response was signed, its signature comes first; otherwise the first assertion
            // signature is returned. A document with no signature at all throws.
            signatureElement = RetrieveSignature(doc) ?? throw new SecurityException("No Signature in SAML response");
            return doc;
        }

        /// <summary>
        /// Matches on namespace and local name, so any prefix used for the protocol namespace is
        /// accepted.
        /// </summary>
        private static bool IsResponse(XElement element)
        {
            return element.Name.NamespaceName == "urn:oasis:names:tc:SAML:2.0:protocol" && element.Name.LocalName == "Response";
        }

        private static IEnumerable<XNode> RetrieveAssertions(XNode node)
        {
            // The leading // searches from the document root, so all saml:Assertion elements are
            // returned, even when node is an inner element.
            return node.XPathSelectElements("//saml:Assertion", SamlResponseNamespaceResolver);
        }

        /// <summary>
        /// Each check runs only when its flag is set. The certificate check compares the thumbprint
        /// of the certificate embedded in the signature with the IdP signing certificates; on a
        /// mismatch, expected and actual thumbprint, subject and issuer are logged before
        /// WrongCertificateException is thrown.
        /// </summary>
        private void VerifyCertificateAndSignature(XNode doc, XNode signatureElement)
        {
            if (_verification.HasFlag(SamlResponseVerification.Certificate))
            {
                if (!ConfirmUsedCertificate(signatureElement))
                {
                    var cert = RetrieveCertificate(signatureElement);
                    _log.AddInformation("Expected thumbprint(s)", string.Join(", ", IdpMetadata.SigningCert.Select(c => c.Thumbprint)));
                    _log.AddInformation("Expected subject(s)", string.Join(", ", IdpMetadata.SigningCert.Select(c => c.Subject)));
                    _log.AddInformation("Expected issuer(s)", string.Join(", ", IdpMetadata.SigningCert.Select(c => c.Issuer)));

                    _log.AddInformation("Actual thumbprint", cert.Thumbprint);
                    _log.AddInformation("Actual subject", cert.Subject);
                    _log.AddInformation("Actual issuer", cert.Issuer);

                    throw new WrongCertificateException(_log.ReportError("Wrong certificate used."), "Wrong certificate used.");
                }
            }
            if (_verification.HasFlag(SamlResponseVerification.Signature))
            {
                // A failed cryptographic check is reported first, so the support reference from
                // ReportError travels with the exception.
                if (!VerifySignature(doc, signatureElement))
                {
                    var supportRef = _log.ReportError("Invalid signature.");
                    throw new InvalidSignatureException("Invalid signature.", supportRef);
                }
            }
        }

        /// <summary>
        /// Deserialize Response element from SAML
        /// </summary>
        /// <param name="node">Node containing response element</param>
        /// <returns>Deserialized Response object</returns>
        private ResponseType ParseSamlAuthnResponse(XNode node, XNode signatureElement)
        {
            // The document is serialized to text twice: once for XmlSerializer and once for the
            // XPath navigator that collects the namespaces.
            var serializer = new XmlSerializer(typeof(ResponseType));
            ResponseType result;
            using (XmlReader xmlReader = new XmlTextReader(new StringReader(node.ToString(SaveOptions.DisableFormatting))))
            {
                result = (ResponseType)serializer.Deserialize(xmlReader);
            }
            using (XmlTextReader nsreader = new XmlTextReader(new StringReader(node.ToString(SaveOptions.DisableFormatting))))
            {
                XPathDocument xpathdoc = new XPathDocument(nsreader);
                XPathNavigator nav = xpathdoc.CreateNavigator();
                // Moving to the first element positions the navigator on the root, so the
                // namespaces collected are those in scope at Response level.
                nav.MoveToFollowing(XPathNodeType.Element);

                _namespaces = nav.GetNamespacesInScope(XmlNamespaceScope.All); //Everything down from the root element - out to the specific namespaces. All namespaces are thereby resolved on the element level.
            }

            //verify the status code and return HttpStatusCode.OK or throw exception 
            if (result.Status.StatusCode.Value != "urn:oasis:names:tc:SAML:2.0:status:Success")
            {
                var error = "Saml error: " + result.Status.StatusMessage + " Status code: " + result.Status.StatusCode.Value;
                _log.AddInformation("Response ID", result.ID);
                _log.AddInformation("InResponseTo", result.InResponseTo);
                _log.AddInformation("IssueInstant", result.IssueInstant.ToString("o"));
                if (result.Status.StatusCode.StatusCode != null)
                {
                    _log.AddInformation("SecondaryStatusCode", result.Status.StatusCode.StatusCode.Value);
                }

                var supportRef = _log.ReportError(error);
                throw new CommonException(error, supportRef);
            }

            // Fjern eksisterende assertion slik at signert versjon 
            // fra selector-property kan legges til.
            var items = result.Items.Where(i => !(i is AssertionType)).ToList();
            // The Reference of the selector signature picks the signed element, so the exposed
            // assertion comes from the region that signature covers, either the Assertion itself
            // or the first Assertion inside the signed Response.
            var signedElement = RetrieveSignedElement(node, signatureElement);
            items.Add(GetAssertion(signedElement));
            result.Items = items.ToArray();

            return result;
        }

        /// <summary>
        /// Both the document and the signature are converted to XmlDocument instances with
        /// whitespace preserved, because SignedXml works on XmlDocument. The verification result is
        /// true when any IdP signing certificate verifies the signature; passing true to
        /// CheckSignature checks only the signature value, without validating the certificate
        /// chain.
        /// </summary>
        private bool VerifySignature(XNode node, XNode signatureElement)
        {
            var doc = GetXmlDocumentFromXNode(node);
            var signature = GetXmlDocumentFromXNode(signatureElement);
            // A signature that yields no document element is logged as a warning and reported as
            // invalid, so the caller throws InvalidSignatureException.
            if (signature.DocumentElement == null)
            {
                _log.ReportWarning("Failed parsing of signature");
                return false;
            }
            var signedDoc = new SignedXml(doc);
            signedDoc.LoadXml(signature.DocumentElement);
            return IdpMetadata.SigningCert.Any(c => signedDoc.CheckSignature(c, true));
        }

        /// <summary>
        /// RetrieveCertificate throws when the signature carries no certificate, so this method
        /// returns false only for a certificate whose thumbprint is not among the IdP signing
        /// certificates.
        /// </summary>
        private bool ConfirmUsedCertificate(XNode signatureElement)
        {
            var cert = RetrieveCertificate(signatureElement);
            return IdpMetadata.SigningCert.Any(c => c.Thumbprint == cert.Thumbprint);
        }

        private static XElement RetrieveSignature(XNode node)
        {
            // The .// axis searches descendants of node; the first match in document order is
            // returned, or null when there is none.
            return node.XPathSelectElement(".//ds:Signature", SamlResponseNamespaceResolver);
        }

        private static X509Certificate2 RetrieveCertificate(XNode signatureElement)
        {
            // The certificate must sit at KeyInfo/X509Data/X509Certificate directly under the
            // Signature; other placements count as missing.
            var certElement = signatureElement.XPathSelectElement("./ds:KeyInfo/ds:X509Data/ds:X509Certificate", SamlResponseNamespaceResolver);
            if (certElement == null)
            {
                throw new SecurityException("No X509 certifiicate found in SAML response (missing from response?)");
            }
            if (string.IsNullOrEmpty(certElement.Value))
            {
                throw new SecurityException("XML value for element X509Certificate is null or empty.");
            }

            // The element text is base64 certificate data, decoded into an X509Certificate2.
            return new X509Certificate2(Convert.FromBase64String(certElement.Value));
        }

        /// <summary>
        /// Resolves the signature's first Reference to the element it points at. Example:
        /// URI="#_a1" gives the id "_a1"; all elements whose ID, Id or id equal "_a1" are
        /// collected. Take(2) stops at two matches, which is enough to detect a duplicate, and two
        /// matches throw. A single match is accepted only if it carries the id in the uppercase ID
        /// attribute; an element matched only through Id or id throws "not found".
        /// </summary>
        private static XElement RetrieveSignedElement(XNode node, XNode signatureElement)
        {
            // Finne Reference i SignedInfo for å se hvilken del av responsen som er signert
            var referenceElement = signatureElement.XPathSelectElement("./ds:SignedInfo/ds:Reference", SamlResponseNamespaceResolver);
            if (referenceElement == null)
            {
                throw new SecurityException("Reference missing from Signature");
            }

            // Hente ut Id
            var uriAttr = referenceElement.Attribute("URI");
            // The URI must be a same-document fragment starting with '#'; an empty, missing or
            // external URI throws.
            if (string.IsNullOrEmpty(uriAttr?.Value) || uriAttr.Value[0] != '#')
            {
                throw new SecurityException("Reference missing URI attribute or empty");
            }

            var referencedId = uriAttr.Value.Substring(1);

            // Samme oppslag som SignedXml gjør (Id, id og ID); referansen må peke på ett entydig element
            var matchingElements = node.XPathSelectElements("//*")
                .Where(e => (string)e.Attribute("ID") == referencedId
                            || (string)e.Attribute("Id") == referencedId
                            || (string)e.Attribute("id") == referencedId)
                .Take(2)
                .ToList();
            if (matchingElements.Count > 1)
            {
                throw new SecurityException("Referenced element is not unique in SAML response");
            }

            var signedElementSelector = matchingElements.FirstOrDefault();
            if (signedElementSelector == null || (string)signedElementSelector.Attribute("ID") != referencedId)
            {
                throw new SecurityException("Referenced element not found in SAML response");
            }
            return signedElementSelector;
        }

        /// <summary>
        /// Decrypts one EncryptedAssertion on its own XmlDocument copy. The content key comes from
        /// GetDecryptedKey, the payload is decrypted by algorithm, ReplaceData swaps EncryptedData
        /// for the plaintext nodes, and leftover EncryptedKey elements are replaced. The inner XML
        /// of the wrapper is returned as a fresh XDocument.
        /// </summary>
        private XDocument DecryptDocument(XNode node)
        {
            var xmlDoc = GetXmlDocumentFromXNode(node);

            var encryptedData = xmlDoc.SelectSingleNode("//xenc:EncryptedData", SamlResponseNamespaceResolver) as XmlElement;
            if (encryptedData == null)
            {
                throw new SecurityException("No EncryptedData element found in SAML response");
            }

            // Retrieve encryption method
            var encryptedAssertion = new EncryptedData();
            encryptedAssertion.LoadXml(encryptedData);

            // Decrypt encryption key
            var key = GetDecryptedKey(encryptedData);

            // Retrieve encrypted data
            byte[] data;

            var encryptedXml = new EncryptedXml(encryptedData.OwnerDocument);

            // Only aes128-gcm is decrypted with BouncyCastle here; every other URI goes to
            // GetSymmetricAlgorithm, which knows only the three AES-CBC variants.
            if (encryptedAssertion.EncryptionMethod.KeyAlgorithm == "http://www.w3.org/2009/xmlenc11#aes128-gcm")
            {
                // GCM (128-bit key).
                // The CipherValue is formatted as: [Nonce (12 bytes)] + [Ciphertext] + [Auth Tag (Last 16 bytes)].
                var payload = encryptedAssertion.CipherData?.CipherValue;
                if (payload == null) throw new SecurityException("CipherValue not set");
                // 28 is the 12-byte nonce plus the 16-byte tag, so a valid payload must be longer
                // than that and carry at least one ciphertext byte.
                if (payload.Length <= 28) throw new SecurityException("Too short CipherValue payload");

                // 1. Extract Nonce (first 12 bytes)
                var iv = new byte[12];
                Array.Copy(payload, 0, iv, 0, 12);

                // 2. Setup BouncyCastle AES-GCM with 16-byte tag length

                var gcm = new GcmBlockCipher(new AesEngine());
                // 128 is the tag length in bits (16 bytes); the AES key size follows from the
                // length of the decrypted key.
                var parameters = new AeadParameters(new KeyParameter(key), 128, iv);


                // 3. Decrypt

                gcm.Init(false, parameters); // false = decrypting
                // For decryption, GetOutputSize excludes the tag, so the buffer fits the
                // plaintext; DoFinal checks the tag and throws when it does not match, so tampered
                // data never reaches ReplaceData.
                var output = new byte[gcm.GetOutputSize(payload.Length - 12)];
                var resultLen = gcm.ProcessBytes(payload, 12, payload.Length - 12, output, 0);
                gcm.DoFinal(output, resultLen);

                data = output;
            }
            else
            {
                // CBC path
                var symmetricAlgorithm = GetSymmetricAlgorithm(encryptedAssertion.EncryptionMethod.KeyAlgorithm, key);
                // EncryptedXml reads the CBC initialization vector from the front of the cipher
                // value, so the algorithm object needs only the key.
                data = encryptedXml.DecryptData(encryptedAssertion, symmetricAlgorithm);
            }
            encryptedXml.ReplaceData(encryptedData, data);

            // Hack to remove EncryptedKey element if exists
            XmlElement encKeyElement;
            // Queries again after each replacement, because every ReplaceData call changes the
            // document; the loop ends when no EncryptedKey element remains.
            while ((encKeyElement = xmlDoc.SelectSingleNode("//xenc:EncryptedKey", SamlResponseNamespaceResolver) as XmlElement) != null)
            {
                encryptedXml.ReplaceData(encKeyElement, new byte[0]);
            }

            var documentElement = xmlDoc.DocumentElement;
            if (documentElement == null)
            {
                throw new SecurityException("Cannot find decrypted document for Encrypted Assertion");
            }

            // Taking InnerXml drops the EncryptedAssertion wrapper, so the returned document's
            // root is the decrypted Assertion.
            using (var sr = new StringReader(documentElement.InnerXml))
            {
                // No validation runs here; signatures of decrypted assertions are checked later in
                // the assertion loop of LoadSamlResponse.
                return LoadSamlResponse(sr, SamlResponseVerification.Disabled);
            }
        }

        /// <summary>
        /// Get decrypted encryption key from EncryptedKey element inside encrypted data using SP certificate
        /// </summary>
        /// <param name="encDataElement"></param>
        /// <returns></returns>
        private byte[] GetDecryptedKey(XmlElement encDataElement)
        {
            // The leading // searches the whole owning document, so the first EncryptedKey found
            // anywhere in it is used, not only one below encDataElement.
            var encryptedKey = encDataElement.SelectSingleNode("//xenc:EncryptedKey", SamlResponseNamespaceResolver) as XmlElement;
            if (encryptedKey == null)
            {
                throw new SecurityException("No EncryptedKey element found in SAML response");
            }

            var key = new EncryptedKey();
            key.LoadXml(encryptedKey);

            var thumbprint = new List<string>();
            // For each X509Data entry only the first certificate is read; its thumbprint must
            // match the SP signing or phase-in thumbprint, case-insensitively, or the method
            // throws with both expected values in the message.
            foreach (var keyInfo in key.KeyInfo)
            {
                if (keyInfo is KeyInfoX509Data data)
                {
                    if (data.Certificates?.Count > 0)
                    {
                        var usedCertThumptprint = (data.Certificates[0] as X509Certificate2)?.Thumbprint;
                        if (usedCertThumptprint != null 
                            && !usedCertThumptprint.Equals(_spMetadata.X509SigningCertificateThumbPrint, StringComparison.InvariantCultureIgnoreCase) // Check against configured signing certificate
                            && !usedCertThumptprint.Equals(_spMetadata.X509SigningPhaseInCertificateThumbPrint, StringComparison.InvariantCultureIgnoreCase)) // Check against configured phase-in certificate
                        {
                            throw new SecurityException("Encrypted assertion is not using an approved certificate, provided (" + usedCertThumptprint + "), expected (" + _spMetadata.X509SigningCertificateThumbPrint + ") or (" + _spMetadata.X509SigningPhaseInCertificateThumbPrint + ")");
                        }
                        thumbprint.Add(usedCertThumptprint);
                    }
                }
            }

            // If the Encrypted assertion KeyInfo element does not contain certificate we TRY:
            // 1) Phase-in certificate
            // 2) Used certificate
            if (thumbprint.Count == 0)
            {
                // With no certificate named in KeyInfo, the phase-in thumbprint, if configured, is
                // tried before the main signing thumbprint.
                if(!string.IsNullOrEmpty(_spMetadata.X509SigningPhaseInCertificateThumbPrint))
                {
                    thumbprint.Add(_spMetadata.X509SigningPhaseInCertificateThumbPrint);
                }
                thumbprint.Add(_spMetadata.X509SigningCertificateThumbPrint);
            }

            // Decrypt key
            var isOaepPadding = key.EncryptionMethod.KeyAlgorithm == "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
            // OAEP padding is used only for the rsa-oaep-mgf1p URI; any other key algorithm is
            // decrypted with PKCS#1 v1.5 padding.
            byte[] keyValue = null;
            // Candidates are tried in list order and the first successful decryption wins; a
            // CryptographicException moves on to the next candidate, and if all fail keyValue
            // stays null and the method throws below.
            foreach (var certThumbprint in thumbprint)
            {
                var rsaKey = _spMetadata.GetCertificateByThumbprint(certThumbprint).GetRSAPrivateKey();
                try
                {
                    keyValue = EncryptedXml.DecryptKey(key.CipherData.CipherValue, rsaKey, isOaepPadding);
                    break;
                }
                catch (CryptographicException) { }
            }

            if (keyValue == null)
            {
                throw new SecurityException("Unable to decrypt encryption key for Assertion element in SAML Response");
            }

            return keyValue;
        }

        /// <summary>
        /// Maps the three AES-CBC URIs to an AES instance keyed with the decrypted key; KeySize is
        /// set before Key, and the key length decides whether the assignment succeeds.
        /// </summary>
        private SymmetricAlgorithm GetSymmetricAlgorithm(string encryptionMethodKeyAlgorithm, byte[] key)
        {
            switch (encryptionMethodKeyAlgorithm)
            {
                case "http://www.w3.org/2001/04/xmlenc#aes128-cbc":
                    return new AesManaged
                    {
                        KeySize = 128,
                        Key = key
                    };
                
                case "http://www.w3.org/2001/04/xmlenc#aes192-cbc":
                    return new AesManaged
                    {
                        KeySize = 192,
                        Key = key
                    };
                
                case "http://www.w3.org/2001/04/xmlenc#aes256-cbc":
                    return new AesManaged
                    {
                        KeySize = 256,
                        Key = key
                    };
                
                // Example: xmlenc11#aes256-gcm is not handled by the GCM branch above, so it ends
                // here and throws NotSupportedException.
                default:
                    throw new NotSupportedException($"Not supported symmetric encryption algorithm ({encryptionMethodKeyAlgorithm})");
            }
        }

        /// <summary>
        /// When both Schema and Quirks are set, a reordered copy is validated first and Schema is
        /// then cleared, so the real document is loaded in its original order without a second
        /// schema pass. With Schema alone, the original order is validated directly.
        /// </summary>
        private XDocument LoadSamlResponseFromBase64(string b64, Encoding encoding)
        {
            var buffer = Convert.FromBase64String(b64);
            var verification = _verification;
            if (verification.HasFlag(SamlResponseVerification.Schema) && verification.HasFlag(SamlResponseVerification.Quirks))
            {
                VerifySamlResponseWithQuirks(buffer, encoding);
                verification &= ~SamlResponseVerification.Schema;
            }

            using (var ms = new MemoryStream(buffer))
            using (var sr = new StreamReader(ms, encoding))
            {
                return LoadSamlResponse(sr, verification);
            }
        }

        /// <summary>
        /// Validates a copy in which an Assertion directly under Response is moved to just after
        /// Status; the copy is discarded, so only its validity matters, and a schema error throws
        /// from the nested load.
        /// </summary>
        private static void VerifySamlResponseWithQuirks(byte[] data, Encoding encoding)
        {
            XDocument doc;
            using (var ms = new MemoryStream(data))
            using (var sr = new StreamReader(ms, encoding))
            {
                doc = XDocument.Load(sr);
            }

            // Hente ut top level noder
            var status = doc.XPathSelectElement("/samlp:Response/samlp:Status", SamlResponseNamespaceResolver);
            var assertion = doc.XPathSelectElement("/samlp:Response/saml:Assertion", SamlResponseNamespaceResolver);
            

            if (status != null && assertion != null)
            {
                assertion.Remove();
                status.AddAfterSelf(assertion);
            }

            using (var sr = new StringReader(doc.ToString()))
            {
                // Sjekke schema etter fiksing av innhold
                LoadSamlResponse(sr, SamlResponseVerification.Schema);
            }
        }

        /// <summary>
        /// Whitespace is kept both in the reader and in the XDocument so that later signature
        /// digests are computed over the same text the sender signed.
        /// </summary>
        private static XDocument LoadSamlResponse(TextReader stream, SamlResponseVerification verification)
        {
            var settings = new XmlReaderSettings
            {
                IgnoreWhitespace = false
            };
            if (verification.HasFlag(SamlResponseVerification.Schema))
            {
                settings.ValidationType = ValidationType.Schema;
                settings.Schemas = SamlResponseSchemaSet;
            }
            return XDocument.Load(XmlReader.Create(stream, settings), LoadOptions.PreserveWhitespace);
        }

        private static IEnumerable<XNode> RetrieveEncryptedAssertions(XNode node)
        {
            // Returns every EncryptedAssertion anywhere in the document, at any depth.
            return node.XPathSelectElements("//saml:EncryptedAssertion", SamlResponseNamespaceResolver);
        }

        /// <summary>
        /// Returns the signed element itself when it is an Assertion, otherwise the first Assertion
        /// below it. The namespace tweak before deserialization lets xsi:type values that refer to
        /// the XML Schema namespace resolve once the assertion is cut out of the document.
        /// </summary>
        private AssertionType GetAssertion(XElement signedElement)
        {
            var selectedNode = signedElement.Name == AssertionXName ? signedElement : signedElement.XPathSelectElement(".//saml:Assertion", SamlResponseNamespaceResolver);
            if (selectedNode == null)
            {
                throw new SecurityException("No Assertion is found in SAML response");
            }

            var assertion = selectedNode.ToString(SaveOptions.DisableFormatting);

            // Denne boksen er nødvendig for å løse ID-porten og MinID.
            // Begge har created of expires med namespace som ikke er i det signerte innholdet.
            var xsNamespaceKey = _namespaces.FirstOrDefault(item => item.Value.Trim() == "http://www.w3.org/2001/XMLSchema").Key ?? "xs";
            // Example: the root declares xmlns:xsd for the XML Schema namespace, so the key is
            // "xsd"; an assertion string lacking that declaration has it inserted after its tag
            // name. With no such root declaration the key defaults to "xs". The regex requires a
            // space after the tag name, so an element without attributes is left unchanged.
            if (!assertion.Contains($"xmlns:{xsNamespaceKey}=\"http://www.w3.org/2001/XMLSchema\""))
            {
                assertion = Regex.Replace(assertion, "^<([^ ]+) ", "<$1 xmlns:" + xsNamespaceKey + "=\"http://www.w3.org/2001/XMLSchema\" ");
            }

            var serializer = new XmlSerializer(typeof(AssertionType));
            AssertionType result;
            using (var sr = new StringReader(assertion))
            using (XmlReader xmlReader = new XmlTextReader(sr))
            {
                result = (AssertionType)serializer.Deserialize(xmlReader);
            }

            return result;
        }

        /// <summary>
        /// Each call round-trips through text into a new XmlDocument with whitespace preserved, so
        /// changes made to it, as in DecryptDocument, do not reach the source XNode.
        /// </summary>
        private static XmlDocument GetXmlDocumentFromXNode(XNode node)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            using (var xdr = new StringReader(node.ToString(SaveOptions.DisableFormatting)))
            {
                doc.Load(xdr);
            }
            return doc;
        }
    }
}
