/*
 * Contract for a configuration file split into sections of keys. Values are read with a fallback
 * default, written by section and key, or appended as raw lines, and sections can be listed,
 * tested and read as pairs or lines.
 */
using System.Collections.Generic;

namespace WE.Deploy.Interfaces
{
    public interface IConfigurationFile
    {
        string Name { get; }
        string Path { get; set; }
        void Clear();
        string Read(string section, string key, string defaultValue = "");
        void Write(string section, string key, string value);
        void WriteLine(string line);
        IEnumerable<string> Lines { get; }
        IEnumerable<string> Sections { get; }
        bool HasSection(string section);
        IEnumerable<KeyValuePair<string, string>> GetSectionItems(string sectionName);
        IEnumerable<string> GetSectionLines(string sectionName);
    }
}
