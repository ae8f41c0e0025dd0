// Classes generated (xsd) from the OASIS SAML 2.0 assertion schema (saml-schema-assertion-2.0.xsd),
// keeping only the types and members the SAML code reads or writes.
namespace SAML2.Assertions;

using System;
using System.Xml.Serialization;

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("NameID", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public partial class NameIDType
{
    /// <summary>
    /// Each string attribute here is optional: XmlSerializer leaves out an attribute whose value is
    /// null.
    /// </summary>
    [XmlAttribute]
    public string NameQualifier { get; set; }

    [XmlAttribute]
    public string SPNameQualifier { get; set; }

    [XmlAttribute(DataType = "anyURI")]
    public string Format { get; set; }

    [XmlAttribute]
    public string SPProvidedID { get; set; }

    /// <summary>
    /// XmlText maps the identifier itself to the element's text content, not to a child element.
    /// </summary>
    [XmlText]
    public string Value { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("Assertion", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public partial class AssertionType
{
    public NameIDType Issuer { get; set; }

    public SubjectType Subject { get; set; }

    public ConditionsType Conditions { get; set; }

    /// <summary>
    /// The element name decides the type. An AttributeStatement element becomes an
    /// AttributeStatementType and an AuthnStatement element becomes an AuthnStatementType, kept in
    /// document order in this one array.
    /// </summary>
    [XmlElement("AttributeStatement", typeof(AttributeStatementType))]
    [XmlElement("AuthnStatement", typeof(AuthnStatementType))]
    public StatementAbstractType[] Items { get; set; }

    [XmlAttribute]
    public string Version { get; set; }

    [XmlAttribute(DataType = "ID")]
    public string ID { get; set; }

    /// <summary>
    /// This is a value type with no Specified flag, so the attribute is always written. An unset
    /// value is written as DateTime's default.
    /// </summary>
    [XmlAttribute]
    public DateTime IssueInstant { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("Subject", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public partial class SubjectType
{
    /// <summary>
    /// Only NameID children are mapped. Any other child of Subject has no member and is not kept.
    /// </summary>
    [XmlElement("NameID", typeof(NameIDType))]
    public object[] Items { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("Conditions", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public partial class ConditionsType
{
    [XmlAttribute]
    public DateTime NotBefore { get; set; }

    /// <summary>
    /// This follows XmlSerializer's Specified convention. NotBefore is written only when this is
    /// true, and it is set to true on reading when the attribute is present.
    /// </summary>
    [XmlIgnore]
    public bool NotBeforeSpecified { get; set; }

    [XmlAttribute]
    public DateTime NotOnOrAfter { get; set; }

    [XmlIgnore]
    public bool NotOnOrAfterSpecified { get; set; }
}

[XmlInclude(typeof(AttributeStatementType))]
[XmlInclude(typeof(AuthnStatementType))]
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("Statement", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public abstract partial class StatementAbstractType
{
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("AttributeStatement", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public partial class AttributeStatementType : StatementAbstractType
{
    /// <summary>
    /// Only Attribute elements are mapped, each one becoming an AttributeType in Items.
    /// </summary>
    [XmlElement("Attribute", typeof(AttributeType))]
    public object[] Items { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("Attribute", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public partial class AttributeType
{
    /// <summary>
    /// There is one entry per AttributeValue element. Because IsNullable is set, a null entry is
    /// written as an element marked xsi:nil instead of being dropped.
    /// </summary>
    [XmlElement("AttributeValue", IsNullable = true)]
    public object[] AttributeValue { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute(DataType = "anyURI")]
    public string NameFormat { get; set; }

    [XmlAttribute]
    public string FriendlyName { get; set; }

    /// <summary>
    /// This collects every attribute on the element that none of the named members above matches.
    /// </summary>
    [XmlAnyAttribute]
    public System.Xml.XmlAttribute[] AnyAttr { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("AuthnStatement", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public partial class AuthnStatementType : StatementAbstractType
{
    public AuthnContextType AuthnContext { get; set; }

    [XmlAttribute]
    public DateTime AuthnInstant { get; set; }

    [XmlAttribute]
    public string SessionIndex { get; set; }

    /// <summary>
    /// Like NotBefore, this is written only when SessionNotOnOrAfterSpecified is true.
    /// </summary>
    [XmlAttribute]
    public DateTime SessionNotOnOrAfter { get; set; }

    [XmlIgnore]
    public bool SessionNotOnOrAfterSpecified { get; set; }
}

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion")]
[XmlRoot("AuthnContext", Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IsNullable = false)]
public partial class AuthnContextType
{
    /// <summary>
    /// AuthnContextClassRef and AuthnContextDeclRef share the type string, so the type alone cannot
    /// tell them apart. XmlChoiceIdentifier makes ItemsElementName[i] name the element for
    /// Items[i]. For example, Items ["x"] with ItemsElementName [AuthnContextClassRef] writes one
    /// AuthnContextClassRef element. When writing, both arrays must have the same length.
    /// </summary>
    [XmlElement("AuthnContextClassRef", typeof(string), DataType = "anyURI")]
    [XmlElement("AuthnContextDecl", typeof(object))]
    [XmlElement("AuthnContextDeclRef", typeof(string), DataType = "anyURI")]
    [XmlChoiceIdentifier("ItemsElementName")]
    public object[] Items { get; set; }

    /// <summary>
    /// XmlIgnore keeps this array from being written as an element of its own. The serializer fills
    /// it on reading, one entry per item.
    /// </summary>
    [XmlElement("ItemsElementName")]
    [XmlIgnore]
    public ItemsChoiceType5[] ItemsElementName { get; set; }

    [XmlElement("AuthenticatingAuthority", DataType = "anyURI")]
    public string[] AuthenticatingAuthority { get; set; }
}

/// <summary>
/// The serializer matches these member names against element names, so they must spell the choice
/// elements exactly.
/// </summary>
[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:assertion", IncludeInSchema = false)]
public enum ItemsChoiceType5
{
    AuthnContextClassRef,

    AuthnContextDecl,

    AuthnContextDeclRef,
}
