/*
 * Stands in for AvalonEdit's highlighting definitions and HighlightingManager: a definition is its name, its
 * named colours and its rules (a regular expression and the name of the colour it paints). The manager
 * knows the built-in "XML" definition and those registered with it.
 */
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
        IDictionary<string, string> Colors { get; }
        IList<KeyValuePair<string, string>> Rules { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    public class HighlightingDefinition : IHighlightingDefinition
    {
        public HighlightingDefinition(string name)
        {
            Name = name;
            Colors = new Dictionary<string, string>();
            Rules = new List<KeyValuePair<string, string>>();
        }

        public string Name { get; }
        public IDictionary<string, string> Colors { get; }

        /// <summary>
        /// Pairs of (colour name, regular expression).
        /// </summary>
        public IList<KeyValuePair<string, string>> Rules { get; }
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> _definitions = new Dictionary<string, IHighlightingDefinition>();

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        private HighlightingManager()
        {
            var xml = new HighlightingDefinition("XML");
            xml.Colors.Add("Comment", "Green");
            xml.Colors.Add("Tag", "DarkMagenta");
            xml.Colors.Add("Attribute", "Red");
            xml.Rules.Add(new KeyValuePair<string, string>("Comment", "<!--.*?-->"));
            xml.Rules.Add(new KeyValuePair<string, string>("Tag", @"</?[\w:.-]+|/?>"));
            xml.Rules.Add(new KeyValuePair<string, string>("Attribute", @"[\w:.-]+(?==)"));
            RegisterHighlighting(xml);
        }

        public void RegisterHighlighting(IHighlightingDefinition definition)
        {
            lock (_definitions)
            {
                _definitions[definition.Name] = definition;
            }
        }

        public IHighlightingDefinition GetDefinition(string name)
        {
            lock (_definitions)
            {
                IHighlightingDefinition definition;
                return _definitions.TryGetValue(name, out definition) ? definition : null;
            }
        }
    }
}
