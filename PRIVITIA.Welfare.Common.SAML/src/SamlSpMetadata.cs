/*
 * The service provider's own SAML 2.0 metadata (an EntityDescriptor with one SPSSODescriptor),
 * built from the federation profile's SP configuration: its entity id, signing and encryption
 * certificates (taken from the certificate store by thumbprint), logout and assertion consumer
 * endpoints, requested attributes, UI info, organisation and contacts.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.SAML
{
    /// <summary>
    /// The metadata is built once, on first access to Serialized, and kept for the life of the
    /// instance. GetSignedDocument signs a fresh copy of that cached document on each call.
    /// </summary>
    public class SamlSpMetadata : ISamlSpMetadata
    {
        /// <summary>
        /// These are the namespaces Element() writes into. Md elements take the configurable
        /// prefix, and every other namespace gets the fixed prefix passed with it.
        /// </summary>
        private const string Md = "urn:oasis:names:tc:SAML:2.0:metadata";
        private const string Ds = "http://www.w3.org/2000/09/xmldsig#";
        private const string Saml = "urn:oasis:names:tc:SAML:2.0:assertion";
        private const string Mdui = "urn:oasis:names:tc:SAML:metadata:ui";
        private const string Mdattr = "urn:oasis:names:tc:SAML:metadata:attribute";
        private const string PostBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";

        private readonly ISysLogBase _log;
        private readonly SamlSpMetadataConfig _config;
        /// <summary>
        /// When no store is given, a new CertStore is used.
        /// </summary>
        private readonly ICertStore _store;
        private readonly string _metaDomain;
        /// <summary>
        /// This holds the cached unsigned document. Because it is built only once, its random ID
        /// stays the same for the life of the instance.
        /// </summary>
        private XmlDocument _serialized;

        public SamlSpMetadata(ISysLogBase log, SamlSpMetadataConfig config, ICertStore store, string metaDomain)
        {
            _log = log;
            // Config is the only argument that is checked. The log may be null (see the
            // null-conditional call at the end of Serialize), and metaDomain is used only in that
            // log message.
            _config = config ?? throw new ArgumentNullException(nameof(config));
            _store = store ?? new CertStore();
            _metaDomain = metaDomain;
        }

        public string EntityId => _config.EntityId;

        public string X509SigningCertificateThumbPrint => _config.CertificateThumbprint;

        /// <summary>
        /// This is optional. When it is set, its certificate is published next to the current one
        /// (see the thumbprint loop in Serialize).
        /// </summary>
        public string X509SigningPhaseInCertificateThumbPrint => _config.CertificateThumbprintPhaseIn;

        /// <summary>
        /// Assertions are encrypted to the signing certificate (see SamlAuthnResponse.GetDecryptedKey).
        /// </summary>
        public string X509EncryptionCertificateThumbPrint => _config.CertificateThumbprint;

        public string HttpPostBinding => PostBinding;

        /// <summary>
        /// The first endpoint whose binding is HTTP-POST is preferred. If there is none, the first
        /// endpoint of any binding is used, and the result is null when the list is empty. For
        /// example, with [Artifact a, POST b] the result is b.
        /// </summary>
        public string HttpPostAssertionConsumerUrl =>
            (_config.AssertionConsumerServiceList.FirstOrDefault(a => a.AssertionConsumerBinding == PostBinding)
             ?? _config.AssertionConsumerServiceList.FirstOrDefault())?.AssertionConsumerServiceUrl;

        public bool UseSingleLogout => _config.UseSingleLogout;

        public X509Certificate2 GetCertificateByThumbprint(string thumbPrint)
        {
            return _store.GetCertificateByThumbprint(thumbPrint);
        }

        public XmlDocument Serialized => _serialized ?? (_serialized = Serialize());

        public XmlDocument GetSignedDocument()
        {
            // The cached document is cloned so that it stays unsigned. PrependChild puts the
            // signature first under EntityDescriptor, which is where the metadata schema expects
            // it.
            var doc = (XmlDocument)Serialized.Clone();
            var signature = SignatureHelper.CreateXmlDigitalSignature(doc, GetCertificateByThumbprint(X509SigningCertificateThumbPrint), false);
            doc.DocumentElement!.PrependChild(doc.ImportNode(signature, true));
            return doc;
        }

        private XmlDocument Serialize()
        {
            var doc = new XmlDocument();
            // When UseNamespaces is false, md elements get no prefix and carry the metadata
            // namespace as their default namespace.
            var prefix = _config.UseNamespaces ? "md" : string.Empty;
            // This creates an element in ns, sets its text when text is given, and appends it to
            // parent. For the md namespace, pfx is ignored and the configured prefix is used.
            XmlElement Element(XmlNode parent, string name, string text = null, string ns = Md, string pfx = null)
            {
                var e = doc.CreateElement(ns == Md ? prefix : pfx, name, ns);
                if (text != null) e.InnerText = text;
                parent.AppendChild(e);
                return e;
            }

            var entity = Element(doc, "EntityDescriptor");
            entity.SetAttribute("entityID", EntityId);
            // A GUID in "N" format can begin with a digit, which xs:ID does not allow, so the
            // leading underscore keeps the ID valid.
            entity.SetAttribute("ID", "_" + Guid.NewGuid().ToString("N"));

            // The md:Extensions wrapper is written only when there is at least one entity
            // attribute. Its attributes and values go in the saml namespace.
            if (_config.EntityAttributeList.Count > 0)
            {
                var attributes = Element(Element(entity, "Extensions"), "EntityAttributes", null, Mdattr, "mdattr");
                foreach (var a in _config.EntityAttributeList)
                {
                    var attribute = Element(attributes, "Attribute", null, Saml, "saml");
                    attribute.SetAttribute("Name", a.Name);
                    if (!string.IsNullOrEmpty(a.Type)) attribute.SetAttribute("NameFormat", a.Type);
                    if (!string.IsNullOrEmpty(a.FriendlyName)) attribute.SetAttribute("FriendlyName", a.FriendlyName);
                    foreach (var v in a.Values) Element(attribute, "AttributeValue", v.Value, Saml, "saml");
                }
            }

            var sp = Element(entity, "SPSSODescriptor");
            sp.SetAttribute("AuthnRequestsSigned", "true");
            sp.SetAttribute("WantAssertionsSigned", "true");
            sp.SetAttribute("protocolSupportEnumeration", "urn:oasis:names:tc:SAML:2.0:protocol");

            // UIInfo is written when there are UI entries or a logo, or both.
            if (_config.MDUIExtensionList.Count > 0 || !string.IsNullOrEmpty(_config.Logo))
            {
                var ui = Element(Element(sp, "Extensions"), "UIInfo", null, Mdui, "mdui");
                foreach (var m in _config.MDUIExtensionList)
                {
                    // Each entry's Element string is used directly as the mdui element name, with
                    // its Language given as xml:lang.
                    Element(ui, m.Element, m.Value, Mdui, "mdui").SetAttribute("xml:lang", m.Language);
                }
                if (!string.IsNullOrEmpty(_config.Logo))
                {
                    var logo = Element(ui, "Logo", _config.Logo, Mdui, "mdui");
                    logo.SetAttribute("height", _config.LogoHeight.ToString());
                    logo.SetAttribute("width", _config.LogoWidth.ToString());
                }
            }

            // Empty thumbprints are skipped. Each remaining one publishes its certificate twice,
            // once for signing and once for encryption. With both thumbprints set, that makes four
            // KeyDescriptors.
            foreach (var thumbprint in new[] { X509SigningCertificateThumbPrint, X509SigningPhaseInCertificateThumbPrint }.Where(t => !string.IsNullOrEmpty(t)))
            {
                var cert = Convert.ToBase64String(GetCertificateByThumbprint(thumbprint).RawData);
                foreach (var use in new[] { "signing", "encryption" })
                {
                    var key = Element(sp, "KeyDescriptor");
                    key.SetAttribute("use", use);
                    Element(Element(Element(key, "KeyInfo", null, Ds, "ds"), "X509Data", null, Ds, "ds"), "X509Certificate", cert, Ds, "ds");
                }
            }

            // Append order follows the SPSSODescriptor sequence: Extensions, KeyDescriptor,
            // SingleLogoutService, NameIDFormat, AssertionConsumerService,
            // AttributeConsumingService. Moving a block would break that order.
            if (UseSingleLogout)
            {
                foreach (var sls in _config.SingleLogoutServiceList)
                {
                    var e = Element(sp, "SingleLogoutService");
                    e.SetAttribute("Binding", sls.SingleLogoutBinding);
                    e.SetAttribute("Location", sls.SingleLogoutLocation);
                }
            }

            if (!string.IsNullOrEmpty(_config.NameIdFormat)) Element(sp, "NameIDFormat", _config.NameIdFormat);

            foreach (var acs in _config.AssertionConsumerServiceList)
            {
                var e = Element(sp, "AssertionConsumerService");
                // A missing binding defaults to HTTP-POST, and a missing or empty id defaults to
                // index "0".
                e.SetAttribute("Binding", acs.AssertionConsumerBinding ?? PostBinding);
                e.SetAttribute("Location", acs.AssertionConsumerServiceUrl);
                e.SetAttribute("index", string.IsNullOrEmpty(acs.AssertionConsumerId) ? "0" : acs.AssertionConsumerId);
            }

            if (_config.RequestedAttributeList.Count > 0)
            {
                // A single service with index 0 lists every requested attribute. Its ServiceName
                // falls back to the entity id.
                var service = Element(sp, "AttributeConsumingService");
                service.SetAttribute("index", "0");
                Element(service, "ServiceName", _config.ServiceName ?? EntityId).SetAttribute("xml:lang", "en");
                foreach (var r in _config.RequestedAttributeList)
                {
                    var e = Element(service, "RequestedAttribute");
                    e.SetAttribute("Name", r.Name);
                    if (!string.IsNullOrEmpty(r.FriendlyName)) e.SetAttribute("FriendlyName", r.FriendlyName);
                }
            }

            // Organization and ContactPerson are appended after SPSSODescriptor, as the
            // EntityDescriptor sequence requires.
            if (!string.IsNullOrEmpty(_config.OrganizationName))
            {
                var organization = Element(entity, "Organization");
                Element(organization, "OrganizationName", _config.OrganizationName).SetAttribute("xml:lang", "en");
                Element(organization, "OrganizationDisplayName", _config.OrganizationDisplayName ?? _config.OrganizationName).SetAttribute("xml:lang", "en");
                // A missing URL is written as an empty OrganizationURL element rather than being
                // left out.
                Element(organization, "OrganizationURL", _config.OrganizationUrl ?? string.Empty).SetAttribute("xml:lang", "en");
            }

            foreach (var c in _config.ContactPersonList)
            {
                var contact = Element(entity, "ContactPerson");
                // The ContactTypeType members are written in lower case, so ToString gives the
                // schema's values directly, such as "technical".
                contact.SetAttribute("contactType", c.Type.ToString());
                if (c.Company != null) Element(contact, "Company", c.Company);
                if (c.GivenName != null) Element(contact, "GivenName", c.GivenName);
                // "SurName", with a capital N, is the element name the metadata schema uses.
                if (c.Surname != null) Element(contact, "SurName", c.Surname);
                if (c.EmailAddress != null) Element(contact, "EmailAddress", c.EmailAddress);
                if (c.TelephoneNumber != null) Element(contact, "TelephoneNumber", c.TelephoneNumber);
            }

            // This is skipped when no log was given. The returned document is unsigned, and
            // signing happens only in GetSignedDocument.
            _log?.ReportDebug("SP metadata built for " + EntityId + " in " + _metaDomain);
            return doc;
        }
    }
}
