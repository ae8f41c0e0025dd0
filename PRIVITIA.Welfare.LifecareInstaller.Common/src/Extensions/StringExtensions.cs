/*
 * String helpers for installer settings that check text against a bool's name, fill bracketed
 * placeholders from a dictionary, pretty-print XML with a UTF-8 declaration and split a list on
 * commas or pipes. Each is a standalone extension method, and the nested writer serves only the
 * XML formatter.
 */
using PRIVITIA.Welfare.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null gives false; otherwise the text must equal bool.ToString() of the requested value
        /// ("True" or "False") ignoring case.
        /// </summary>
        public static bool IsBool(this string source, bool value = true)
        {
            return !source.IsNull() && source.Equals(value.ToString(), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Walks the text from each '[' to the next ']', copying the text before the bracket and
        /// replacing the bracketed key with its dictionary value; keys not in the dictionary are
        /// dropped together with their brackets. Example: "Hi [Name]!" with Name=Bob copies "Hi ",
        /// appends "Bob", leaves "!" and returns "Hi Bob!".
        /// </summary>
        public static string ReplaceKeyWords(this string str, Dictionary<string, string> dictionary)
        {
            int istart;
            var sb = new StringBuilder();

            // replace [Human readable property] with key values
            while ((istart = str.IndexOf('[')) != -1)
            {
                if (istart > 0)
                {
                    sb.Append(str.Substring(0, istart));
                }

                str = str.Substring(istart);

                int iend = str.IndexOf(']');
                if (iend == -1)
                {
                    // An unclosed '[' stops the scan, so the rest from that bracket on is appended
                    // unchanged.
                    break;
                }

                // The key is everything between the brackets, so a second '[' before the ']'
                // becomes part of the key.
                var key = str.Substring(1, iend - 1);
                if (dictionary.ContainsKey(key))
                {
                    sb.Append(dictionary[key]);
                }

                str = str.Substring(iend + 1);
            }

            return sb.Append(str).ToString();
        }

        /// <summary>
        /// Parses the text as one element and rewrites it indented with each attribute on its own
        /// line; malformed XML throws from Parse.
        /// </summary>
        public static string ToXmlString(this string xml)
        {
            var settings = new XmlWriterSettings()
            {
                Indent = true,
                NewLineOnAttributes = true,
                ConformanceLevel = ConformanceLevel.Document
            };

            var doc = XElement.Parse(xml);

            // StringWriter reports UTF-16 by default; overriding Encoding makes the written XML
            // declaration name UTF-8.
            var sw = new StringWriterWithEncoding(Encoding.UTF8);
            using (var xmlWriter = XmlWriter.Create(sw, settings))
            {
                doc.Save(xmlWriter);
            }

            return sw.ToString();
        }

        internal sealed class StringWriterWithEncoding : StringWriter
        {
            private readonly Encoding _encoding;

            public StringWriterWithEncoding(Encoding encoding)
            {
                _encoding = encoding;
            }

            public override Encoding Encoding => _encoding;
        }

        public static IEnumerable<string> SplitParameter(this string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return Enumerable.Empty<string>();
            }

            // Commas take precedence, so "a|b, c" splits on commas into "a|b" and "c"; pipes are
            // used only when no comma is present.
            if (source.Contains(","))
            {
                return SplitParameter(source, ',');
            }
            if (source.Contains("|"))
            {
                return SplitParameter(source, '|');
            }
            // With no separator the whole value is one item, left untrimmed.
            return new List<string> { source };
        }

        private static IEnumerable<string> SplitParameter(string source, char seperator)
        {
            // Items are trimmed and blank ones dropped, so "a, ,b," yields "a" and "b".
            return source.Split(seperator)
                .Select(p => p.Trim())
                .Where(p => !string.IsNullOrWhiteSpace(p));
        }
    }
}
