/*
 * Provides shared helpers for handler subclasses. EncodeProperties and DecodePropertiesEnc turn a
 * string dictionary into one "key=value|key=value" string and back. SetMetaServiceUri pushes a
 * caller-supplied URI into the static configuration. LogPropertiesToFile appends a property dump
 * to a file named by an environment variable. The encode/decode round trip holds only when keys
 * contain neither '|' nor '=' and values contain no '|'.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PRIVITIA.Welfare.Titan
{
    public abstract class HandlerBase
    {
        protected string EncodeProperties(Dictionary<string, string> properties)
        {
            properties = properties ?? new Dictionary<string, string>();
            StringBuilder sb = new StringBuilder();
            foreach (var prop in properties)
            {
                // The separator goes only between entries, so {a=1, b=2} becomes "a=1|b=2" and an
                // empty or null dictionary gives "".
                if (sb.Length > 0)
                    sb.Append('|');
                sb.AppendFormat("{0}={1}", prop.Key, prop.Value);
            }
            return sb.ToString();
        }

        protected Dictionary<string, string> DecodePropertiesEnc(string propertiesEnc)
        {
            propertiesEnc = propertiesEnc ?? string.Empty;
            var properties = new Dictionary<string, string>();
            foreach(var encodedProperty in propertiesEnc.Split('|'))
            {
                // The limit of 2 splits at the first '=' only, so "k=a=b" yields key "k" and value
                // "a=b". Segments without '=' are skipped, including the single empty segment that
                // an empty input produces.
                string[] keyAndValue = encodedProperty.Split(new[] { '=' }, 2);
                if (keyAndValue.Length == 2)
                {
                    // The indexer is used instead of Add, so a repeated key keeps its last value
                    // rather than throwing.
                    properties[keyAndValue[0]] = keyAndValue[1];
                }
            }
            return properties;
        }

        /// <summary>
        /// Sets the MetaServiceUri dynamically from the value passed in by the caller.
        /// </summary>
        protected static void SetMetaServiceUri(string metaServiceUriStr)
        {
            // The Uri constructor throws on a null or malformed string before any configuration is
            // touched.
            var metaServiceUri = new Uri(metaServiceUriStr);
            // Is the URI sent to us changed in any way? If so - use it.
            if (!ConfigurationManager.IsInitialized ||
                !ConfigurationManager.MetaServiceUri.Equals(metaServiceUri))
            {
                // IsInitialized is tested first, so MetaServiceUri is compared only after
                // configuration is initialized; an equal URI leaves the setting untouched.
                ConfigurationManager.MetaServiceUri = metaServiceUri;
            }
        }

        protected static void LogPropertiesToFile(string message, Dictionary<string, string> properties)
        {
            try
            {
                // Logging happens only when IDP_LOG names a file, which is opened in append mode.
                // Each entry is the message, the local time, one key=value line per property and a
                // blank line. Any exception is caught and discarded, so the caller continues
                // either way.
                var filename = Environment.GetEnvironmentVariable("IDP_LOG");
                if (!String.IsNullOrEmpty(filename))
                {
                    using (StreamWriter outputFile = new StreamWriter(filename, true))
                    {
                        outputFile.WriteLine("{0}", message);
                        outputFile.WriteLine("{0}", System.DateTime.Now);
                        foreach (var prop in properties)
                            outputFile.WriteLine(string.Format("{0}={1}", prop.Key, prop.Value));
                        outputFile.WriteLine();
                        outputFile.Close();
                    }
                }
            }
            catch(Exception ex)
            {
            }
        }
    }
}
