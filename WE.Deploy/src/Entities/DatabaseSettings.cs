/*
 * Plain holder for one database's source, name, schema, and installation and application
 * credentials, with no behavior.
 */
namespace WE.Deploy.Entities
{
    public class DatabaseSettings
    {
        public string Source { get; set; }
        public string Name { get; set; }
        public string Schema { get; set; }
        public string InstallationUser { get; set; }
        public string InstallationPassword { get; set; }
        public string ApplicationUser { get; set; }
        public string ApplicationPassword { get; set; }
    }
}
