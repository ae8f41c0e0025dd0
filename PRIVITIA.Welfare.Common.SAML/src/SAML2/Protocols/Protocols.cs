// Classes generated (xsd) from the OASIS SAML 2.0 protocol schema (saml-schema-protocol-2.0.xsd),
// keeping only the types and members the SAML code reads or writes. LogoutResponseType names the
// StatusResponseType of the LogoutResponse element.
namespace SAML2.Protocols;

using System;
using System.Xml;
using System.Xml.Serialization;
using SAML2.Assertions;

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
public abstract partial class RequestAbstractType
{
    /// <summary>
    /// The element sits in the assertion namespace even though the request type is in the protocol
    /// namespace.
    /// </summary>
    [XmlElement(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public NameIDType Issuer { get; set; }

    /// <summary>
    /// This is where extension elements such as IDPortenExtensions or vetuma can be carried, once
    /// they have been turned into XmlElement nodes.
    /// </summary>
    public ExtensionsType Extensions { get; set; }

    [XmlAttribute(DataType = "ID")]
    public string ID { get; set; }

    [XmlAttribute]
    public string Version { get; set; }

    /// <summary>
    /// This is always written, since there is no Specified flag beside it.
    /// </summary>
    [XmlAttribute]
    public DateTime IssueInstant { get; set; }

    [XmlAttribute(DataType = "anyURI")]
    public string Destination { get; set; }

    [XmlAttribute(DataType = "anyURI")]
    public string Consent { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
[XmlRoot("Extensions", Namespace = "urn:oasis:names:tc:SAML:2.0:protocol", IsNullable = false)]
public partial class ExtensionsType
{
    /// <summary>
    /// XmlAnyElement keeps every child element, whatever its name or namespace, as a DOM node,
    /// without typing it.
    /// </summary>
    [XmlAnyElement]
    public XmlElement[] Any { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
[XmlRoot("AuthnRequest", Namespace = "urn:oasis:names:tc:SAML:2.0:protocol", IsNullable = false)]
public partial class AuthnRequestType : RequestAbstractType
{
    [XmlAttribute]
    public bool ForceAuthn { get; set; }

    /// <summary>
    /// This must be set to true for ForceAuthn to be written at all. With this true and ForceAuthn
    /// false, the request carries ForceAuthn="false".
    /// </summary>
    [XmlIgnore]
    public bool ForceAuthnSpecified { get; set; }

    [XmlAttribute]
    public bool IsPassive { get; set; }

    /// <summary>
    /// The same convention applies to IsPassive: it is left out of the request unless this is true.
    /// </summary>
    [XmlIgnore]
    public bool IsPassiveSpecified { get; set; }

    [XmlAttribute(DataType = "anyURI")]
    public string ProtocolBinding { get; set; }

    [XmlAttribute(DataType = "anyURI")]
    public string AssertionConsumerServiceURL { get; set; }

    [XmlAttribute]
    public string ProviderName { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
[XmlRoot("LogoutRequest", Namespace = "urn:oasis:names:tc:SAML:2.0:protocol", IsNullable = false)]
public partial class LogoutRequestType : RequestAbstractType
{
    /// <summary>
    /// The member is typed object, but only a NameID element maps to it, and it arrives as a
    /// NameIDType.
    /// </summary>
    [XmlElement("NameID", typeof(NameIDType), Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public object Item { get; set; }

    /// <summary>
    /// Each array entry is written as its own SessionIndex element. A null or empty array writes
    /// none.
    /// </summary>
    [XmlElement("SessionIndex")]
    public string[] SessionIndex { get; set; }

    [XmlAttribute]
    public string Reason { get; set; }

    [XmlAttribute]
    public DateTime NotOnOrAfter { get; set; }

    /// <summary>
    /// NotOnOrAfter appears only when this is true.
    /// </summary>
    [XmlIgnore]
    public bool NotOnOrAfterSpecified { get; set; }
}

[XmlInclude(typeof(ResponseType))]
[XmlInclude(typeof(LogoutResponseType))]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
public partial class StatusResponseType
{
    /// <summary>
    /// As in requests, the Issuer lives in the assertion namespace.
    /// </summary>
    [XmlElement(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public NameIDType Issuer { get; set; }

    public ExtensionsType Extensions { get; set; }

    public StatusType Status { get; set; }

    [XmlAttribute(DataType = "ID")]
    public string ID { get; set; }

    /// <summary>
    /// This holds the ID of the request being answered. NCName rejects values containing colons or
    /// spaces.
    /// </summary>
    [XmlAttribute(DataType = "NCName")]
    public string InResponseTo { get; set; }

    [XmlAttribute]
    public string Version { get; set; }

    [XmlAttribute]
    public DateTime IssueInstant { get; set; }

    [XmlAttribute(DataType = "anyURI")]
    public string Destination { get; set; }

    [XmlAttribute(DataType = "anyURI")]
    public string Consent { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
[XmlRoot("Response", Namespace = "urn:oasis:names:tc:SAML:2.0:protocol", IsNullable = false)]
public partial class ResponseType : StatusResponseType
{
    /// <summary>
    /// Only Assertion elements are mapped, each one becoming an AssertionType. A Response without
    /// any leaves this null.
    /// </summary>
    [XmlElement("Assertion", typeof(AssertionType), Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
    public object[] Items { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
[XmlRoot("LogoutResponse", Namespace = "urn:oasis:names:tc:SAML:2.0:protocol", IsNullable = false)]
public partial class LogoutResponseType : StatusResponseType
{
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
[XmlRoot("Status", Namespace = "urn:oasis:names:tc:SAML:2.0:protocol", IsNullable = false)]
public partial class StatusType
{
    /// <summary>
    /// This is the top-level status. Its Value is the status URI that tells success from failure.
    /// </summary>
    public StatusCodeType StatusCode { get; set; }

    public string StatusMessage { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:protocol")]
[XmlRoot("StatusCode", Namespace = "urn:oasis:names:tc:SAML:2.0:protocol", IsNullable = false)]
public partial class StatusCodeType
{
    /// <summary>
    /// This is the same type nested inside itself, which carries a second-level code. For example,
    /// a Responder code can hold a nested AuthnFailed code, and each level can nest again.
    /// </summary>
    public StatusCodeType StatusCode { get; set; }

    [XmlAttribute(DataType = "anyURI")]
    public string Value { get; set; }
}
