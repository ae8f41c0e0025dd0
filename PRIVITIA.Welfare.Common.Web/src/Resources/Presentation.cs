/*
 * Minifies CSS text by removing block comments and whole-line // comments, then every carriage
 * return and line feed, then any whitespace that follows one of the characters ! { } : ; > + ( [
 * and comma. GetMinifiedContent runs this on each file path in turn and joins the results with no
 * separator between files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Common.Web.Resources
{
    public class Presentation
    {
        public static string GetMinifiedContent(IEnumerable<string> resources){
            StringBuilder content = new StringBuilder();

            foreach (var r in resources) {
                // Each path is read from disk in full, and a missing file throws, which stops the
                // loop.
                content.Append(MinifyContent(File.ReadAllText(r)));
            }

            return content.ToString();                 
        }

        /// <summary>
        /// Minify css
        /// </summary>
        public static string MinifyContent(string original)
        {
            string content = original;
            //Remove comments, // or /* */
            content = RemoveComments(original);
            //remove all line feeds
            content = RemoveLineFeeds(content);

            //remove all redundant white spaces
            content = RemoveWhiteSpaces(content);
            return content;
        }

        /// <summary>
        /// Remove comments /* , * / comments
        /// </summary>
        public static string RemoveComments(string input)
        {
            return Regex.Replace(input, @"(/\*([^*]|[\r\n]|(\*+([^*/]|[\r\n])))*\*+/)|(^[ \t]*//.*)", string.Empty, RegexOptions.Multiline);
        }

        /// <summary>
        /// Remove \r \n
        /// </summary>
        public static string RemoveLineFeeds(string input)
        {
            return Regex.Replace(input, @"[\r\n]", string.Empty);
        }

        /// <summary>
        ///  Remove redundant white spaces
        /// </summary>
        public static string RemoveWhiteSpaces(string input)
        {
            // For example, "a { color: red; }" becomes "a {color:red;}". Whitespace before a brace
            // or after any other character is kept.
            return Regex.Replace(input, @"([!{}:;>+([,])\s+", "$1");
        }
    }
}
