/*
 * Holds a section, key and value that are set only in a constructor, built either from a TSS
 * DataItem or from three strings.
 */
using PRIVITIA.Welfare.Common.TSS.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class TssDataItem
    {
        public string Section { get; private set; }
        public string Key { get; private set; }
        public string Value { get; private set; }

        /// <summary>
        /// Copies the entity's three fields into the string constructor.
        /// </summary>
        public TssDataItem(DataItem dataItem) : this(dataItem.Section, dataItem.Key, dataItem.Value)
        {
        }

        public TssDataItem(string section, string key, string value)
        {
            Section = section;
            Key = key;
            Value = value;
        }
    }
}
