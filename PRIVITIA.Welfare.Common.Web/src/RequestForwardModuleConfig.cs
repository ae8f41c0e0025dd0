/*
 * XML shape of the forwarding settings, a Mappings list of Mapping elements that
 * RequestForwardModuleHandler deserializes. For each mapping, Identifier is searched for in the
 * request URL, RedirectUri is a key resolved through the configuration reader, and AppendToUri is
 * added after that value.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Web
{
    [XmlRoot("RequestForwardModule")]
    public class RequestForwardModuleConfig
    {
        private List<Mapping> m_Mappings = new List<Mapping>();
        [XmlArray("Mappings"), XmlArrayItem("Mapping", typeof (Mapping))]
        public List<Mapping> Mappings
        {
            get { return m_Mappings; }
            set { m_Mappings = value; }
        }
    }

    public class Mapping
    {
        /// <summary>
        /// Non-null defaults keep the handler's string calls working when an element is omitted
        /// from the XML.
        /// </summary>
        private string m_Identifier = string.Empty;
        public string Identifier
        {
            get { return m_Identifier; }
            set { m_Identifier = value; }
        }

        private string m_RedirectUri = string.Empty;
        public string RedirectUri
        {
            get { return m_RedirectUri; }
            set { m_RedirectUri = value; }
        }

        private string m_AppendToUri = string.Empty;
        public string AppendToUri
        {
            get { return m_AppendToUri; }
            set { m_AppendToUri = value; }
        }
    }
}
