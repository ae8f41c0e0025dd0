/*
 * AuthnRequest extension elements, in the XmlSerializer style of classes generated from their
 * schemas: ID-porten's OnBehalfOf (xsd/IdPorten_OnBehalfOfExtension.xsd) and Suomi.fi's vetuma
 * language choice.
 */
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.SAML
{
    [XmlType(AnonymousType = true, Namespace = "https://idporten.difi.no/idporten-extensions")]
    [XmlRoot(Namespace = "https://idporten.difi.no/idporten-extensions", IsNullable = false)]
    public partial class IDPortenExtensions
    {
        public string OnBehalfOf { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "urn:vetuma:SAML:2.0:extensions")]
    [XmlRoot(Namespace = "urn:vetuma:SAML:2.0:extensions", IsNullable = false)]
    public partial class vetuma
    {
        public string LG { get; set; }
    }
}
