/*
 * Loads a configuration file from a path into an IConfigurationFile, using the preferred section
 * and key orders when they are given. When the file does not exist, an empty ConfigurationFile
 * carrying the same path and orders is returned, so callers always get an object whose Path is
 * set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Interfaces;
using PRIVITIA.Welfare.Common.Extensions;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public static class IniFileParser
    {
        /// <summary>
        /// Passes null for both orderings.
        /// </summary>
        public static IConfigurationFile Parse(string path)
        {
            return Parse(path, null, null);
        }
        public static IConfigurationFile Parse(string path,
            List<string> preferableSectionOrder, List<string> preferableKeyOrder)
        {
            // The Uri constructor throws for a relative path, so callers must pass an absolute
            // path.
            var configurationUri = new Uri(path);
            IConfigurationFile reference = new ConfigurationFile(preferableSectionOrder, preferableKeyOrder) { Path = path };
            if (configurationUri.Exists())
            {
                using (var input = configurationUri.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The file is read with the process default encoding, not a fixed one.
                    reference =
                        ConfigurationFileParser.Parse(input, preferableSectionOrder, preferableKeyOrder,
                            System.Text.Encoding.Default);
                    // The parser only sees a stream, so the path is set again on the parsed
                    // result.
                    reference.Path = path;

                }
            }
            return reference;
        }
    }
}
