/*
 * Reads the XML schemas the SAML documents are validated against. They ship embedded in this
 * assembly, one folder per source: "xsd" (W3C xmldsig/xmlenc, ID-porten extension) and
 * "saml-2.0-os" (the OASIS SAML 2.0 schemas).
 */
using System.IO;
using System.Xml;

namespace PRIVITIA.Welfare.Common.SAML
{
    public static class SamlSchemas
    {
        public static XmlReader CreateSchemaReader(string folder, string file)
        {
            var name = typeof(SamlSchemas).Namespace + "." + folder + "." + file;
            Stream stream = typeof(SamlSchemas).Assembly.GetManifestResourceStream(name)
                            ?? throw new FileNotFoundException("Embedded schema not found", name);
            return XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Ignore, CloseInput = true });
        }
    }
}
