/*
 * PackageInformation.xml of a classic installation package: its build, public version and levels
 * (<build>, <public_version>, <level>, <main_level>, <sp_level>, <update_level>, <next_level>,
 * <description>) and its kind (<type>: full, update or feature; full when absent).
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WE.Deploy.DAL
{
    public class PackageInformation : IPackageInformation
    {
        /// <summary>
        /// Leaves every property null for the caller to set.
        /// </summary>
        public PackageInformation()
        {
        }

        public PackageInformation(Stream stream)
        {
            var document = XDocument.Load(stream);
            // Finds the first element anywhere in the document whose local name matches ignoring
            // case and namespace, and returns its trimmed text, or null when there is none; e.g.
            // "<Build> 123 </Build>" gives "123".
            string Value(string name) => document.Descendants()
                .FirstOrDefault(e => e.Name.LocalName.Equals(name, StringComparison.OrdinalIgnoreCase))?.Value.Trim();

            Build = Value("build");
            PublicVersion = Value("public_version");
            Level = Value("level");
            MainLevel = Value("main_level");
            SpLevel = Value("sp_level");
            UpdateLevel = Value("update_level");
            NextLevel = Value("next_level");
            Description = Value("description");
            Type = Value("type");
        }

        public string Build { get; set; }
        public string PublicVersion { get; set; }
        public string Level { get; set; }
        public string MainLevel { get; set; }
        public string SpLevel { get; set; }
        public string UpdateLevel { get; set; }
        public string NextLevel { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }

        public bool IsFullPackage()
        {
            // A null or empty type counts as full, so a file without <type> is a full package; all
            // three checks ignore case, and a type such as "patch" matches none of them.
            return string.IsNullOrEmpty(Type) || Type.Equals("full", StringComparison.OrdinalIgnoreCase);
        }

        public bool IsUpdatePackage()
        {
            return "update".Equals(Type, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsFeaturePackage()
        {
            return "feature".Equals(Type, StringComparison.OrdinalIgnoreCase);
        }
    }
}
