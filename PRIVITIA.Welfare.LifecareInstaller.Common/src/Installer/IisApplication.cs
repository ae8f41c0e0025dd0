/*
 * Holds one IIS application's registration data; the constructor sets Name and Source to empty
 * strings and OverrideRoles to an empty list, while InstalledHosts starts as null.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class IisApplication
    {
        public IisApplication()
        {
            Name = string.Empty;
            OverrideRoles = new List<string>();
            Source = string.Empty;
        }

        public string Name { get; set; }
        public bool Movable { get; set; }
        public IEnumerable<string> OverrideRoles { get; set; }
        public string Source { get; set; }
        public IEnumerable<string> InstalledHosts { get; set; }
    }
}
