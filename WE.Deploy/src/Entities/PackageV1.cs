/*
 * Package model plus a role and package dependency names, both skipped by XML serialization, so
 * deserializing leaves Role null and the list empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WE.Deploy.Entities
{
    public class PackageV1 : Package
    {
        [XmlIgnore]
        public string Role { get; set; }
        [XmlIgnore]
        public List<string> PackageDependencies { get; set; }

        public PackageV1() : base()
        {
            PackageDependencies = new List<string>();
        }
    }
}
