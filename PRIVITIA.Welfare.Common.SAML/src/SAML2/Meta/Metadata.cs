// Generated (xsd) from the OASIS SAML 2.0 metadata schema (saml-schema-metadata-2.0.xsd), keeping
// only the contact type the SP metadata configuration uses.
namespace SAML2.Meta;

using System.Xml.Serialization;

[XmlType(Namespace = "urn:oasis:names:tc:SAML:2.0:metadata")]
public enum ContactTypeType
{
    technical,

    support,

    administrative,

    billing,

    other,
}
