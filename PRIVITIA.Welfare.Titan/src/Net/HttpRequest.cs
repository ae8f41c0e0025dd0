/*
 * Decodes a serialized request in which every value is preceded by its length as 8 hex digits. The
 * values come in this order: Uri, Method, Version, Content, then an 8-hex-digit field count
 * followed by that many key/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PRIVITIA.Welfare.Titan.Net
{
    internal class HttpRequest
    {
        public string Uri { get; }
        public string Method { get; }
        public string Version { get; }
        public string Content { get; }

        public Dictionary<string, string> Fields { get; }

        public HttpRequest(string requestData)
        {
            var pos = 0;
            Uri = GetValue(requestData, pos);
            // Skips the 8-character length prefix plus the value itself. For example,
            // "00000005hello" yields "hello" and advances pos by 13.
            pos += 8 + Uri.Length;

            Method = GetValue(requestData, pos);
            pos += 8 + Method.Length;

            Version = GetValue(requestData, pos);
            pos += 8 + Version.Length;

            Content = GetValue(requestData, pos);
            pos += 8 + Content.Length;

            Fields = GetFields(requestData.Substring(pos, requestData.Length - pos));
        }

        /// <summary>
        /// Matches keys case-insensitively by linear scan and returns an empty string when no key
        /// matches.
        /// </summary>
        public string GetField(string key)
        {
            foreach (var item in Fields)
            {
                if (item.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase))
                {
                    return item.Value;
                }
            }
            return string.Empty;
        }

        private string GetValue(string requestData, int pos)
        {
            var length = int.Parse(requestData.Substring(pos, 8), NumberStyles.HexNumber);
            return requestData.Substring(pos + 8, length);
        }

        private Dictionary<string, string> GetFields(string fieldStr)
        {
            var fields = new Dictionary<string, string>();
            var fieldCount = int.Parse(fieldStr.Substring(0, 8), NumberStyles.HexNumber);
            var pos = 8;
            for (var i = 0; i < fieldCount; i++)
            {
                var key = GetValue(fieldStr, pos);
                pos += 8 + key.Length;

                var value = GetValue(fieldStr, pos);
                pos += 8 + value.Length;

                // Dictionary.Add throws on a repeated key with the same case. Keys differing only
                // by case are both kept, and GetField returns whichever it meets first.
                fields.Add(key, value);
            }
            return fields;
        }
    }
}
