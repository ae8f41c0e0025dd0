/*
 * Holds only a package name, as a plain property with no change notification.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class PackageInformation
    {
        public string Name { get; set; }
    }
}
