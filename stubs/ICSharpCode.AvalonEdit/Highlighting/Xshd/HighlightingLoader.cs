/*
 * Stands in for AvalonEdit's .xshd loader: reads a SyntaxDefinition's name, its Color elements (name and
 * foreground) and its rules: Keywords (whole words), Span (from its begin to the end of the line) and Rule
 * (a regular expression).
 */
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            var root = XDocument.Load(reader).Root;
            var definition = new HighlightingDefinition((string)root.Attribute("name"));
            foreach (var element in root.Descendants())
            {
                var color = (string)element.Attribute("color");
                switch (element.Name.LocalName)
                {
                    case "Color":
                        definition.Colors[(string)element.Attribute("name")] = (string)element.Attribute("foreground");
                        break;
                    case "Keywords":
                        var words = element.Elements().Where(e => e.Name.LocalName == "Word").Select(e => Regex.Escape(e.Value.Trim()));
                        definition.Rules.Add(new KeyValuePair<string, string>(color, @"\b(" + string.Join("|", words) + @")\b"));
                        break;
                    case "Span":
                        var begin = (string)element.Attribute("begin") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "Begin")?.Value;
                        definition.Rules.Add(new KeyValuePair<string, string>(color, begin + ".*$"));
                        break;
                    case "Rule":
                        definition.Rules.Add(new KeyValuePair<string, string>(color, element.Value.Trim()));
                        break;
                }
            }
            return definition;
        }
    }
}
