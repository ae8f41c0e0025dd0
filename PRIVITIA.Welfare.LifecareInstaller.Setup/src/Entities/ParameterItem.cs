/*
 * A parameter key and value plus an error text, the item type the dependency validators return.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class ParameterItem
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string Error { get; set; }
    }
}
