/*
 * A section, a key and a value, all as settable strings.
 */
namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    public class DataItem
    {
        public string Section { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
