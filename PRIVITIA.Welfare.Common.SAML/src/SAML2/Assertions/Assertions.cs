/*
 * Declares enums that XmlSerializer maps to types from the SAML assertion, XML signature and XML
 * encryption schemas. DecisionType lists authorization decision values. The ItemsChoiceType enums
 * name which element fills a choice inside key-info structures, with Item standing for an element
 * from any namespace through the "##any:" name. IncludeInSchema set to false keeps these choice
 * enums out of generated schemas.
 */
namespace SAML2.Assertions;

using System.Xml.Serialization;

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
public enum DecisionType
{
    Permit,

    Deny,

    Indeterminate,
}

[XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#", IncludeInSchema = false)]
public enum ItemsChoiceType
{
    [XmlEnum(Name = "##any:")]
    Item,

    X509CRL,

    X509Certificate,

    X509IssuerSerial,

    X509SKI,

    X509SubjectName,
}

[XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#", IncludeInSchema = false)]
public enum ItemsChoiceType1
{
    [XmlEnum(Name = "##any:")]
    Item,

    PGPKeyID,

    PGPKeyPacket,
}

[XmlType(Namespace = "http://www.w3.org/2000/09/xmldsig#", IncludeInSchema = false)]
public enum ItemsChoiceType2
{
    [XmlEnum(Name = "##any:")]
    Item,

    KeyName,

    KeyValue,

    MgmtData,

    PGPData,

    RetrievalMethod,

    SPKIData,

    X509Data,
}

[XmlType(Namespace = "http://www.w3.org/2001/04/xmlenc#", IncludeInSchema = false)]
public enum ItemsChoiceType3
{
    DataReference,

    KeyReference,
}
