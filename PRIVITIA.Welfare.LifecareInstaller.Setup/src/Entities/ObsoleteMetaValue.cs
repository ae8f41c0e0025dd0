/*
 * Pairs a node with a regex pattern; both start as empty strings, never null.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class ObsoleteMetaValue
    {
        public string Node { get; set; }
        public string RegexPattern { get; set; }

        public ObsoleteMetaValue()
        {
            Node = string.Empty;
            RegexPattern = string.Empty;
        }
    }
}
