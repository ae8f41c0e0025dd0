/*
 * Maps a Variable element: the Name attribute and the element text as value.
 */
using System.Xml.Serialization;

namespace WE.Deploy.Entities
{
	[XmlRoot("Variable")]
	public class PackageVariable
	{
		[XmlAttribute("Name")]
		public string Name { get; set; }

		[XmlText]
		public string Value { get; set; }
	}
}
