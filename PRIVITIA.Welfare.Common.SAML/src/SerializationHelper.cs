using SAML2.Protocols;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.SAML
{
    public class SerializationHelper
    {
        /// <summary>
        /// Converts a SAML Response XML document into a strongly typed object representation specific to .NET code.
        /// </summary>
        /// <param name="xml">SAML Response XML document to convert</param>
        /// <returns>A strongly typed object representation of the SAML response document.</returns>
         public static ResponseType DeserializeSamlResponse(string xml)
        {
            var serializer = new XmlSerializer(typeof(ResponseType));
            var reader = new XmlTextReader(new StringReader(xml));
            reader.XmlResolver = null;
            var rsp = serializer.Deserialize(reader) as ResponseType;
            if (rsp == null)
            {
                throw new System.NullReferenceException("Deserialization of ResponseType failed.");
            }
            return rsp;
        }

        /// <summary>
        /// Converts a SAML Response object into an XML document representation of itself.
        /// </summary>
        /// <param name="rspType">The SAML Response object to converted into an XML document.</param>
        /// <param name="encoding">Text encoding used when converting the SAML Response object into a
        /// byte array to finally write the converted XML document.</param>
        /// <returns>XML document representation of the SAML response object</returns>
        public static XmlDocument SerializeSamlResponse(ResponseType rspType, Encoding encoding)
        {
            var serializer = new XmlSerializer(typeof(ResponseType));
            var doc = new XmlDocument();
            var memoryStream = new MemoryStream();

            serializer.Serialize(memoryStream, rspType);
            doc.PreserveWhitespace = false;
            doc.LoadXml(encoding.GetString(memoryStream.ToArray()));

            return doc;
        }
    }
}
