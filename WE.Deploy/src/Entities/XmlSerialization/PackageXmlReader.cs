/*
 * Reads a package description (package.xml, root element Package) into a Package; the raw XML
 * is kept on the result and the name given becomes its Name.
 */
using System.IO;
using System.Xml.Serialization;

namespace WE.Deploy.Entities.XmlSerialization
{
    public static class PackageXmlReader
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Package));

        public static Package Parse(Stream stream, string packageName)
        {
            string xml;
            using (var reader = new StreamReader(stream))
            {
                xml = reader.ReadToEnd();
            }

            Package package;
            using (var reader = new StringReader(xml))
            {
                package = (Package)Serializer.Deserialize(reader);
            }

            package.Name = packageName;
            package.RawXml = xml;
            return package;
        }
    }
}
