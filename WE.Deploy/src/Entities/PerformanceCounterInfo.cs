/*
 * XML-mapped performance counter definition: category, name, description and a System.Diagnostics
 * counter type, written as the enum member's name.
 */
using System.Diagnostics;
using System.Xml.Serialization;

namespace WE.Deploy.Entities
{
    [XmlRoot("PerformanceCounter")]
    public class PerformanceCounterInfo
    {
        public string Category { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public PerformanceCounterType Type { get; set; }
    }
}
