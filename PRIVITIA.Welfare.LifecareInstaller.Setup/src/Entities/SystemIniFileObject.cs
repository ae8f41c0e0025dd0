/*
 * Immutable triple of section, key and value; all three are fixed by the constructor through
 * private setters.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Entities
{
    /// <summary>
    /// Container item for system.ini data
    /// </summary>
    public class SystemIniFileObject
    {
        public string Section { get; private set; }
        public string Key { get; private set; }
        public string Value { get; private set; }

        public SystemIniFileObject(string section, string key, string value)
        {
            Section = section;
            Key = key;
            Value = value;
        }
    }
}
