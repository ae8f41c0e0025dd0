/*
 * XML-mapped Netsh settings: two lists of Path items, old and current, which the constructor
 * starts empty so neither is null when the XML omits it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WE.Deploy.Entities
{
	[XmlRoot("Netsh")]
	public class NetshConfig
	{
		[XmlArray]
        [XmlArrayItem("Path")]
        public List<string> OldPaths { get; set; }

        [XmlArray]
        [XmlArrayItem("Path")] 
        public List<string> Paths { get; set; }


        public NetshConfig()
        {
            OldPaths = new List<string>();
            Paths = new List<string>();
        }
	}
}
