/*
 * Models SAML single-logout messages in both directions. SamlLogoutRequest either builds an
 * outgoing LogoutRequest from the SP metadata, the IdP logout endpoint and the user's session
 * values, or parses an incoming base64 request. SamlLogoutResponse either answers a given request
 * with a Success status, or parses an incoming base64 response and throws when its status is not
 * Success. Outgoing messages are serialized into a new XmlDocument on each GetXml or
 * GetCompressedXml call; requests are also validated against schemas loaded once in the static
 * constructor. The base class turns these documents into POST forms or redirect URLs.
 */
namespace PRIVITIA.Welfare.Common.SAML.Entities;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using SAML2.Assertions;
using SAML2.Protocols;
using SecurityLog = PRIVITIA.Welfare.Common.Diagnostics.SecurityLog;


/// <summary>
/// Entity for Saml Logout Request
/// </summary>
public class SamlLogoutRequest : SamlRequestBase, ISamlLogoutRequest
{
    /// <summary>
    /// Shared by all instances and filled once by the static constructor; it is read only when
    /// outgoing requests are validated in SerializeAndValidateLogoutRequest.
    /// </summary>
    private static readonly XmlSchemaSet SamlLogoutRequestSchemaSet;

    /// <summary>
    /// The logout message itself, set once by either constructor. Id, SessionIndex and every
    /// serialized document come from it.
    /// </summary>
    private readonly LogoutRequestType _logoutReq;

    private ISamlSpMetadata SpMetadata { get; }

    private ISamlIdpMetadata IdpMetadata { get; }

    public override string Id => this._logoutReq.ID;

    /// <summary>
    /// Returns the first session index, or null when the message has none. A request built by this
    /// class always carries exactly one, which may be an empty string.
    /// </summary>
    public string SessionIndex => this._logoutReq.SessionIndex?[0];

    static SamlLogoutRequest()
    {
        // The resolver is assigned before the Add calls, so it is the one used for any external
        // references while the schemas are read.
        SamlLogoutRequestSchemaSet = new XmlSchemaSet { XmlResolver = new VoidXmlResolver() };

        // The protocol schema that defines LogoutRequest refers to the assertion namespace for
        // Issuer and NameID and to the signature namespace. The assertion schema in turn uses the
        // encryption namespace, so all four are registered.
        SamlLogoutRequestSchemaSet.Add("http://www.w3.org/2001/04/xmlenc#", SamlSchemas.CreateSchemaReader("xsd", "xenc-schema.xsd"));
        SamlLogoutRequestSchemaSet.Add("http://www.w3.org/2000/09/xmldsig#", SamlSchemas.CreateSchemaReader("xsd", "xmldsig-core-schema.xsd"));
        SamlLogoutRequestSchemaSet.Add("urn:oasis:names:tc:SAML:2.0:assertion", SamlSchemas.CreateSchemaReader("saml-2.0-os", "saml-schema-assertion-2.0.xsd"));
        SamlLogoutRequestSchemaSet.Add("urn:oasis:names:tc:SAML:2.0:protocol", SamlSchemas.CreateSchemaReader("saml-2.0-os", "saml-schema-protocol-2.0.xsd"));
    }

    /// <summary>
    /// Builds an outgoing request for the given binding. userInfo must contain an "Identity" key;
    /// the NameID and session index keys are optional.
    /// </summary>
    public SamlLogoutRequest(ISamlSpMetadata spMetadata, ISamlIdpMetadata idpMetadata, Dictionary<string, string> userInfo,
        SamlBinding binding, bool excludeKeyInfo) : base(excludeKeyInfo)
    {
        this.SpMetadata = spMetadata;
        this.IdpMetadata = idpMetadata;
        this.UserInfo = userInfo;

        this._logoutReq = this.GenerateLogoutRequest(binding);
    }

    /// <summary>
    /// Decodes and parses a received request. UserInfo is not assigned on this path.
    /// </summary>
    public SamlLogoutRequest(ISamlSpMetadata spMetadata, ISamlIdpMetadata idpMetadata, string b64LogoutRequest,
        bool excludeKeyInfo) : base(excludeKeyInfo)
    {
        this.SpMetadata = spMetadata;
        this.IdpMetadata = idpMetadata;

        XDocument xDoc = LoadSamlRequest(b64LogoutRequest);
        this._logoutReq = ParseSamlLogoutRequest(xDoc);
    }

    private LogoutRequestType GenerateLogoutRequest(SamlBinding binding)
    {
        // The POST binding uses the IdP's POST logout endpoint; any other binding value uses the
        // redirect logout endpoint.
        string path = binding == SamlBinding.Post
                           ? this.IdpMetadata.HttpPostRequestLogoutServiceUri
                           : this.IdpMetadata.HttpRedirectRequestLogoutServiceUri;
        NameIDType issuer = new NameIDType { Value = this.SpMetadata.EntityId };
        // Missing optional keys become empty strings, so the NameID attributes are never null.
        if (!this.UserInfo.TryGetValue("NameIdFormat", out var nameIdFormat))
        {
            nameIdFormat = string.Empty;
        }

        if (!this.UserInfo.TryGetValue("NameIdNameQualifier", out var nameIdNameQualifier))
        {
            nameIdNameQualifier = string.Empty;
        }

        if (!this.UserInfo.TryGetValue("NameIdSPNameQualifier", out var sPNameQualifier))
        {
            sPNameQualifier = string.Empty;
        }

        // "Identity" is read with the indexer, so a missing key throws KeyNotFoundException, while
        // a null value becomes an empty string.
        NameIDType nameId = new NameIDType
        {
            Value = this.UserInfo["Identity"] ?? string.Empty,
            Format = nameIdFormat ?? string.Empty,
            NameQualifier = nameIdNameQualifier ?? string.Empty,
            SPNameQualifier = sPNameQualifier ?? string.Empty
        };

        // The ID is generated once here, so repeated GetXml calls on one instance all carry the
        // same ID and IssueInstant.
        LogoutRequestType logoutRequest = new LogoutRequestType
        {
            Version = "2.0",
            IssueInstant = this.IssueInstant,
            ID = this.GenerateId(),
            Issuer = issuer,
            Destination = path,
            Item = nameId
        };
        // Without a "SAMLSessionIndex" entry, the request still carries one SessionIndex element,
        // holding an empty string.
        if (!this.UserInfo.TryGetValue("SAMLSessionIndex", out var sessionIndex))
        {
            sessionIndex = string.Empty;
        }

        logoutRequest.SessionIndex = new[] { sessionIndex };

        return logoutRequest;
    }

    /// <summary>
    /// Writes the node out as compact text and deserializes it. A root element that is not a
    /// protocol LogoutRequest makes Deserialize throw InvalidOperationException.
    /// </summary>
    private static LogoutRequestType ParseSamlLogoutRequest(XNode node)
    {
        var serializer = new XmlSerializer(typeof(LogoutRequestType));
        using (XmlTextReader xmlTextReader = new XmlTextReader(new StringReader(node.ToString(SaveOptions.DisableFormatting))))
            return (LogoutRequestType)serializer.Deserialize(xmlTextReader)!;
    }

    /// <summary>
    /// Builds a fresh, schema-validated document on each call and adds an XML signature only when
    /// sign is true.
    /// </summary>
    public override XmlDocument GetXml(string serviceUri, bool force, bool sign)
    {
        XmlDocument doc = this.GetRequestXml();

        if (!sign)
        {
            return doc;
        }

        return this.SignRequest(doc);
    }


    /// <summary>
    /// Produces raw DEFLATE bytes of the unsigned request for the redirect binding, where the
    /// signature travels in the query string instead (see CreateSamlUrl). The inner using closes
    /// the DeflateStream before ToArray so its last compressed block is flushed.
    /// MemoryStream.ToArray still works after the deflate stream has closed the memory stream.
    /// </summary>
    public override byte[] GetCompressedXml(string serviceUri, bool force)
    {
        new SecurityLog("SAMLWebBrowserSLO").ReportDebug("GetCompressedRedirectLogoutRequestXml");
        XmlDocument doc = this.GetRequestXml();

        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (var deflateStream = new System.IO.Compression.DeflateStream(memoryStream,
                                                                               System.IO.Compression.CompressionMode
                                                                                   .Compress))
            {
                doc.Save(deflateStream);
            }

            return memoryStream.ToArray();
        }
    }

    private XmlDocument GetRequestXml()
    {
        new SecurityLog("SAMLWebBrowserSLO").ReportDebug("Getting SAML Logout Request");

        var doc = SerializeAndValidateLogoutRequest(this._logoutReq);

        new SecurityLog("SAMLWebBrowserSLO").ReportDebug("SAML Logout Request doc ready");
        return doc;
    }

    /// <summary>
    /// Follows the same steps as SignDocument in the base class: it fetches the SP signing
    /// certificate, builds the signature and places it after the first Issuer. The only difference
    /// is that it logs under the SAMLWebBrowserSLO category.
    /// </summary>
    private XmlDocument SignRequest(XmlDocument doc)
    {
        var signingCert = this.SpMetadata.GetCertificateByThumbprint(this.SpMetadata.X509SigningCertificateThumbPrint);
        var signature = SignatureHelper.CreateXmlDigitalSignature(doc, signingCert, this.ExcludeKeyInfo);

        XmlNodeList nodeList = doc.DocumentElement!.GetElementsByTagName("Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");

        if (nodeList == null || nodeList.Count == 0)
        {
            throw new System.Security.SecurityException("Issuer in XML documentent is missing!");
        }

        nodeList[0]!.ParentNode!.InsertAfter(doc.ImportNode(signature, true), nodeList[0]);
        new SecurityLog("SAMLWebBrowserSLO").ReportDebug("SignRequestDone");
        return doc;
    }

    /// <summary>
    /// Serializes the request into memory and reads it back through a schema-validating reader.
    /// Because no validation handler is set, a request that breaks the schemas throws
    /// XmlSchemaValidationException during Load.
    /// </summary>
    private static XmlDocument SerializeAndValidateLogoutRequest(LogoutRequestType request)
    {
        var serializer = new XmlSerializer(typeof(LogoutRequestType));

        using (MemoryStream ms = new MemoryStream())
        {
            serializer.Serialize(ms, request);
            // The serializer leaves the stream at its end; without rewinding, the reader would see
            // no content and Load would fail.
            ms.Seek(0, SeekOrigin.Begin);

            var readerSettings = new XmlReaderSettings
            {
                IgnoreWhitespace = false,
                ValidationType = ValidationType.Schema,
                Schemas = SamlLogoutRequestSchemaSet
            };

            var reader = XmlReader.Create(ms, readerSettings);

            var xmlDoc = new XmlDocument();
            xmlDoc.Load(reader);
            return xmlDoc;
        }
    }

    /// <summary>
    /// Passes a null encoding, so decoding is left to LoadSamlRequestFromBase64.
    /// </summary>
    private XDocument LoadSamlRequest(string samlRequestb64)
    {
        return SamlDocHelper.SamlDocLoader(samlRequestb64, null, this.LoadSamlRequestFromBase64);
    }

    /// <summary>
    /// The XML reader detects the text encoding itself from the bytes and any declaration.
    /// Prohibiting DTDs makes a document with a DOCTYPE throw XmlException, and the null resolver
    /// stops external resources from being resolved.
    /// </summary>
    private XDocument LoadSamlRequestFromBase64(string b64, Encoding? encoding)
    {
        using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(b64)))
        using (var sr = new XmlTextReader(ms) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
        {
            return LoadSamlRequestWithVerifications(sr, SamlRequestVerification.Disabled);
        }
    }

    /// <summary>
    /// Keeps whitespace when reading and loads with PreserveWhitespace, so the tree holds the
    /// received text exactly; XML signature digests depend on it.
    /// </summary>
    private static XDocument LoadSamlRequestWithVerifications(XmlReader stream, SamlRequestVerification verification)
    {
        var settings = new XmlReaderSettings
        {
            IgnoreWhitespace = false
        };

        var reader = XmlReader.Create(stream, settings);
        return XDocument.Load(reader, LoadOptions.PreserveWhitespace);
    }
}


/// <summary>
/// Entity for Saml Logout Response
/// </summary>
public class SamlLogoutResponse : SamlResponseBase
{
    /// <summary>
    /// The request being answered; only its Id is read, to fill InResponseTo. It stays null for
    /// parsed responses.
    /// </summary>
    private readonly ISamlLogoutRequest _samlLogoutRequest;

    /// <summary>
    /// Falls back to a SecurityLog when no log is passed; it records the details of a non-Success
    /// response before the exception is thrown.
    /// </summary>
    private readonly Welfare.Common.Diagnostics.ISysLogBase _log;

    private readonly LogoutResponseType _response;

    private ISamlSpMetadata SpMetadata { get; }

    private ISamlIdpMetadata IdpMetadata { get; }

    public override string InResponseTo => this._response.InResponseTo;

    public override string Id => this._response.ID;

    /// <summary>
    /// Builds an outgoing Success response to samlLogoutRequest, addressed to the IdP endpoint for
    /// the binding.
    /// </summary>
    public SamlLogoutResponse(ISamlSpMetadata spMetadata, ISamlIdpMetadata idpMetadata, ISamlLogoutRequest samlLogoutRequest, SamlBinding binding, bool excludeKeyInfo, Welfare.Common.Diagnostics.ISysLogBase log)
        : base(excludeKeyInfo)
    {
        this.SpMetadata = spMetadata;
        this.IdpMetadata = idpMetadata;
        this._log = log ?? new SecurityLog("SAMLLogoutResponse", "*");
        this._samlLogoutRequest = samlLogoutRequest;

        this._response = this.GenerateResponse(binding);
    }

    /// <summary>
    /// Same as the constructor above, with the default SecurityLog.
    /// </summary>
    public SamlLogoutResponse(ISamlSpMetadata spMetadata, ISamlIdpMetadata idpMetadata, ISamlLogoutRequest samlLogoutRequest, SamlBinding binding, bool excludeKeyInfo)
        : this(spMetadata, idpMetadata, samlLogoutRequest, binding, excludeKeyInfo, null)
    {
    }

    /// <summary>
    /// Decodes and parses a received response; the constructor throws CommonException when the
    /// status is not Success.
    /// </summary>
    public SamlLogoutResponse(ISamlSpMetadata spMetadata, ISamlIdpMetadata idpMetadata, string b64SamlLogoutResponse, bool excludeKeyInfo, Welfare.Common.Diagnostics.ISysLogBase log)
        : base(excludeKeyInfo)
    {
        this.SpMetadata = spMetadata;
        this.IdpMetadata = idpMetadata;
        this._log = log ?? new SecurityLog("SAMLLogoutResponse", "*");
        XDocument xDoc = this.LoadSamlResponse(b64SamlLogoutResponse);
        this._response = this.ParseSamlResponse(xDoc);
    }

    public SamlLogoutResponse(ISamlSpMetadata spMetadata, ISamlIdpMetadata idpMetadata, string b64SamlLogoutResponse, bool excludeKeyInfo)
        : this(spMetadata, idpMetadata, b64SamlLogoutResponse, excludeKeyInfo, null)
    {
    }

    private LogoutResponseType GenerateResponse(SamlBinding binding)
    {
        // The POST binding uses the IdP's POST logout response endpoint; any other binding value
        // uses the redirect one.
        string destination = (binding == SamlBinding.Post)
           ? this.IdpMetadata.HttpPostResponseLogoutServiceUri
           : this.IdpMetadata.HttpRedirectResponseLogoutServiceUri;

        LogoutResponseType response = new LogoutResponseType();
        StatusType status = new StatusType();
        StatusCodeType statusCode = new StatusCodeType();
        NameIDType issuer = new NameIDType { Value = this.SpMetadata.EntityId };
        response.Version = "2.0";
        response.Issuer = issuer;
        response.IssueInstant = this.IssueInstant;
        response.Destination = destination;
        // Copies the request's ID so the IdP can match this response to the request it answers.
        response.InResponseTo = this._samlLogoutRequest.Id;
        // Responses built by this class always report Success.
        statusCode.Value = "urn:oasis:names:tc:SAML:2.0:status:Success";
        status.StatusCode = statusCode;
        response.Status = status;
        response.ID = this.GenerateId();

        return response;
    }

    public override XmlDocument GetXml(string serviceUri, bool force, bool sign)
    {
        XmlDocument doc = this.GetSamlLogoutResponseInternal();

        if (!sign)
        {
            return doc;
        }

        // Signing goes through the base SignDocument with this instance's SP metadata.
        return this.SignDocument(doc, this.SpMetadata);
    }

    /// <summary>
    /// Like the request's GetCompressedXml, it produces raw DEFLATE bytes of the unsigned document,
    /// but without schema validation.
    /// </summary>
    public override byte[] GetCompressedXml(string serviceUri, bool force)
    {
        XmlDocument doc = this.GetSamlLogoutResponseInternal();

        using (MemoryStream memoryStream = new MemoryStream())
        {
            using (var deflateStream = new System.IO.Compression.DeflateStream(memoryStream,
                System.IO.Compression.CompressionMode
                    .Compress))
            {
                doc.Save(deflateStream);
            }

            return memoryStream.ToArray();
        }
    }

    /// <summary>
    /// Deserializes the response, then checks its top-level status code. For anything other than
    /// Success, for example a Responder status, it logs the response ID, InResponseTo, the issue
    /// instant and any nested status code. It then reports the message and throws CommonException
    /// carrying the error reference returned by ReportError.
    /// </summary>
    private LogoutResponseType ParseSamlResponse(XNode node)
    {
        var serializer = new XmlSerializer(typeof(LogoutResponseType));

        LogoutResponseType response;
        using (var xmlTextReader = new XmlTextReader(new StringReader(node.ToString(SaveOptions.DisableFormatting))))
            response = (LogoutResponseType)serializer.Deserialize(xmlTextReader)!;

        if (response.Status.StatusCode.Value != "urn:oasis:names:tc:SAML:2.0:status:Success")
        {
            string message = $"Saml error: {response.Status.StatusMessage} Status code: {response.Status.StatusCode.Value}";

            this._log.AddInformation("Response ID", response.ID);
            this._log.AddInformation("InResponseTo", response.InResponseTo);
            // The "o" format writes a round-trip ISO 8601 timestamp.
            this._log.AddInformation("IssueInstant", response.IssueInstant.ToString("o"));
            if (response.Status.StatusCode.StatusCode != null)
            {
                this._log.AddInformation("SecondaryStatusCode", response.Status.StatusCode.StatusCode.Value);
            }

            string errorRef = this._log.ReportError(message);
            throw new CommonException(message, errorRef);
        }


        return response;
    }

    private XDocument LoadSamlResponse(string samlResponseb64)
    {
        // Passes the IdP's configured charset, which LoadSamlResponseFromBase64 uses to decode the
        // base64 bytes into text.
        return SamlDocHelper.SamlDocLoader(samlResponseb64, this.IdpMetadata.IdPCharset, this.LoadSamlResponseFromBase64);
    }

    private XDocument LoadSamlResponseFromBase64(string b64, Encoding? encoding)
    {
        using (var ms = new MemoryStream(Convert.FromBase64String(b64)))
        using (var sr = new StreamReader(ms, encoding!))
        {
            return LoadSamlResponseB64(sr, SamlResponseVerification.Disabled);
        }
    }

    /// <summary>
    /// Only the Schema flag is looked at. With Disabled, as passed by LoadSamlResponseFromBase64,
    /// the document is parsed without validation, and whitespace is kept as received.
    /// </summary>
    private static XDocument LoadSamlResponseB64(TextReader stream, SamlResponseVerification verification)
    {
        var settings = new XmlReaderSettings
        {
            IgnoreWhitespace = false
        };

        if (verification.HasFlag(SamlResponseVerification.Schema))
        {
            settings.ValidationType = ValidationType.Schema;
        }

        var reader = XmlReader.Create(stream, settings);

        return XDocument.Load(reader, LoadOptions.PreserveWhitespace);
    }

    private XmlDocument GetSamlLogoutResponseInternal()
    {
        return SerializeToDoc(this._response);
    }

    /// <summary>
    /// ToArray copies the serialized bytes into a new stream positioned at the start, so no rewind
    /// is needed. With PreserveWhitespace false, whitespace-only text nodes are dropped when
    /// loading.
    /// </summary>
    private static XmlDocument SerializeToDoc<T>(T value)
    {
        var serializer = new XmlSerializer(typeof(T));

        using (var memoryStream = new MemoryStream())
        {
            serializer.Serialize(memoryStream, value);
            var doc = new XmlDocument { PreserveWhitespace = false };
            doc.Load(new MemoryStream(memoryStream.ToArray()));
            return doc;
        }
    }
}
