/*
 * Builds a SAML 2.0 AuthnRequest from service provider and identity provider metadata and renders
 * it as XML. The output is either a document that can be signed or raw deflate-compressed bytes.
 * The request object is created once in the constructor, and extensions may be added to it
 * afterwards. Each output call serializes the current state anew and validates it against a schema
 * set that all instances share.
 */
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SAML2.Assertions;
using SAML2.Protocols;

namespace PRIVITIA.Welfare.Common.SAML.Entities
{
    public class SamlAuthnRequest : SamlRequestBase
    {
        /// <summary>
        /// Shared by every instance and every validation; the resolver set here is the one the
        /// schema set uses when it resolves imports and includes.
        /// </summary>
        private static readonly XmlSchemaSet SamlAuthnRequestSchemaSet = new XmlSchemaSet
        {
            XmlResolver = new VoidXmlResolver()
        };

        private readonly AuthnRequestType _authnRequest;

        private ISamlSpMetadata SpMetadata { get; }
        private ISamlIdpMetadata IdpMetadata { get; }

        public override string Id => _authnRequest.ID;

        /// <summary>
        /// Adds the encryption, signature, SAML assertion and protocol schemas plus an extension
        /// schema, each under its target namespace, so that serialized requests using those
        /// namespaces can be validated.
        /// </summary>
        static SamlAuthnRequest()
        {
            SamlAuthnRequestSchemaSet.Add("http://www.w3.org/2001/04/xmlenc#", SamlSchemas.CreateSchemaReader("xsd", "xenc-schema.xsd"));
            SamlAuthnRequestSchemaSet.Add("http://www.w3.org/2000/09/xmldsig#", SamlSchemas.CreateSchemaReader("xsd", "xmldsig-core-schema.xsd"));
            SamlAuthnRequestSchemaSet.Add("urn:oasis:names:tc:SAML:2.0:assertion", SamlSchemas.CreateSchemaReader("saml-2.0-os", "saml-schema-assertion-2.0.xsd"));
            SamlAuthnRequestSchemaSet.Add("urn:oasis:names:tc:SAML:2.0:protocol", SamlSchemas.CreateSchemaReader("saml-2.0-os", "saml-schema-protocol-2.0.xsd"));
            SamlAuthnRequestSchemaSet.Add("https://idporten.difi.no/idporten-extensions", SamlSchemas.CreateSchemaReader("xsd", "IdPorten_OnBehalfOfExtension.xsd"));
        }

        public SamlAuthnRequest(ISamlSpMetadata spMetadata, ISamlIdpMetadata idpMetadata, SamlBinding binding, bool? force, bool excludeKeyInfo) : base(excludeKeyInfo)
        {
            SpMetadata = spMetadata;
            IdpMetadata = idpMetadata;
            // The metadata properties are assigned first because GenerateRequest reads them.
            _authnRequest = GenerateRequest(binding, force);
        }

        private AuthnRequestType GenerateRequest(SamlBinding binding, bool? force)
        {
            var authnRequestIssuer = new NameIDType
            {
                Value = SpMetadata.EntityId
            };
            // Post selects the identity provider's POST endpoint; every other binding value
            // selects its redirect endpoint.
            var destination = binding is SamlBinding.Post
                ? IdpMetadata.HttpPostServiceUri
                : IdpMetadata.HttpRedirectServiceUri;
            // ProtocolBinding always asks for the response over HTTP-POST to the POST consumer
            // URL, whatever binding carries the request. A null force leaves ForceAuthnSpecified
            // false, so the serializer omits ForceAuthn; true or false is written out explicitly.
            return new AuthnRequestType
            {
                Version = "2.0",
                IssueInstant = IssueInstant,
                AssertionConsumerServiceURL = SpMetadata.HttpPostAssertionConsumerUrl,
                ProtocolBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST",
                Issuer = authnRequestIssuer,
                Destination = destination,
                ForceAuthn = force.HasValue && force.Value,
                ForceAuthnSpecified = force.HasValue,
                ID = GenerateId()
            };
        }

        /// <summary>
        /// Passes the existing extension items first and the new element second to Concat, then
        /// swaps in a new ExtensionsType; it only affects output produced after the call.
        /// </summary>
        public void AddExtension(XmlElement element)
        {
            var items = new XmlElement[]
            {
                element
            };
            if (_authnRequest.Extensions != null)
                items = CommonExtensions.Concat(_authnRequest.Extensions.Any, items);
            _authnRequest.Extensions = new ExtensionsType
            {
                Any = items
            };
        }

        public override XmlDocument GetXml(string serviceUri, bool force, bool sign)
        {
            var xmlDocument = GetRequestXml();
            return !sign ? xmlDocument : SignDocument(xmlDocument, SpMetadata);
        }

        public override byte[] GetCompressedXml(string serviceUri, bool force)
        {
            var xmlDocument = GetRequestXml();
            using (var memoryStream = new MemoryStream())
            {
                // The deflate stream is disposed before ToArray so that its final block is flushed
                // into memoryStream. The result is raw deflate without a header, and it is not
                // signed.
                using (var deflateStream = new DeflateStream(memoryStream, CompressionMode.Compress))
                    xmlDocument.Save(deflateStream);
                return memoryStream.ToArray();
            }
        }

        private XmlDocument GetRequestXml()
        {
            return SerializeAndValidateAuthnRequest(_authnRequest);
        }

        private static XmlDocument SerializeAndValidateAuthnRequest(AuthnRequestType request)
        {
            var authnRequestSerializer = new XmlSerializer(typeof(AuthnRequestType));
            using (var memoryStream = new MemoryStream())
            {
                authnRequestSerializer.Serialize(memoryStream, request);
                // Serialize leaves the position at the end, so rewinding lets the reader parse
                // from the first byte.
                memoryStream.Seek(0L, SeekOrigin.Begin);
                // With schema validation on and no validation handler, Load throws on the first
                // schema violation, so an invalid request never leaves this method as a document.
                var settings = new XmlReaderSettings
                {
                    IgnoreWhitespace = false,
                    ValidationType = ValidationType.Schema,
                    Schemas = SamlAuthnRequestSchemaSet
                };
                var reader = XmlReader.Create(memoryStream, settings);
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(reader);
                return xmlDocument;
            }
        }
    }
}
