/*
 * XML-mapped settings under an OperationalWs root: two flags, a path, and an OperationalWsType
 * value for installation and for diagnostics.
 */
using System.Xml.Serialization;

namespace WE.Deploy.Entities
{
    [XmlRoot("OperationalWs")]
    public class OperationalWsConfig
    {
        public bool TssAdminCredentials { get; set; }
        public bool Authenticate { get; set; }
        public string Path { get; set; }

        public OperationalWsType Installation { get; set; }
        public OperationalWsType Diagnostics { get; set; }

    }
}
