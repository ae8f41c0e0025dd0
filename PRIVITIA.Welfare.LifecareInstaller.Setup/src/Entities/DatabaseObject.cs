/*
 * Pairs a database object's name with its DatabaseObjectType value.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class DatabaseObject
    {
        public string Name { get; set; }
        public DatabaseObjectType Type { get; set; }
    }
}
