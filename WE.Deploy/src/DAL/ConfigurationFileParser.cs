using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WE.Deploy.Entities;
using WE.Deploy.Interfaces;

namespace WE.Deploy.DAL
{
   public class ConfigurationFileParser
    {
        public static IConfigurationFile Parse(Stream stream, Encoding chosenEncoding)
        {
            return Parse(stream, null, null, chosenEncoding);
        }

        public static IConfigurationFile Parse(Stream stream, List<string> preferableSectionOrder, List<string> preferableKeyOrder, Encoding chosenEncoding)
        {
            var configuration = new ConfigurationFile(preferableSectionOrder, preferableKeyOrder, null);
            return Parse(configuration, stream, chosenEncoding);
        }

        private static IConfigurationFile Parse(IConfigurationFile configuration, Stream stream, Encoding chosenEncoding)
        {
            configuration.Clear();

            using (var reader = new StreamReader(stream, chosenEncoding))
            {
                string line;
                string currentSection = null;
                while ((line = reader.ReadLine()) != null)
                {
                    string trimmedline = line.Trim();
                    if (trimmedline.StartsWith("[") && trimmedline.EndsWith("]"))
                    {
                        // This is the beginning of a new section
                        currentSection = trimmedline.Substring(1, trimmedline.Length - 2);
                    }
                    else
                    {
                        // If we're not in a section, then add the line to the nonsection collection
                        if (string.IsNullOrEmpty(currentSection))
                        {
                            configuration.WriteLine(line);
                        }
                        else
                        {
                            // We're not reading the beginning of a section, 
                            // so we expect a value pair separated by '='.
                            var valuePairs = line.Split(new[] { '=' }, 2);
                            // If we do not have a key value pair, a non-blank line is written into the section without a key.
                            if (valuePairs.Length == 2)
                            {
                                configuration.Write(currentSection, valuePairs[0], valuePairs[1]);
                            }
                            else if (!string.IsNullOrWhiteSpace(line))
                            {
                                configuration.Write(currentSection, null, line);                                                            
                            }
                        }
                    }
                }
            }
            return configuration;
        }
    }
}
