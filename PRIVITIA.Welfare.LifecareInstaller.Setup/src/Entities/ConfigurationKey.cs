/*
 * Holds one key and value pair, both set once in the constructor and read-only to callers
 * afterwards.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    public class ConfigurationKey
    {
        public string Key { get; private set; }
        public string Value { get; private set; }

        public ConfigurationKey(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
