/*
 * Outcome of one prerequisite check: its name, a validity flag and instruction text.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class PrerequisiteItem
    {
        public bool Valid { get; set; }
        public string Name { get; set; }
        public string Instructions { get; set; }
    }
}
