/*
 * The keys and values of a URL query string, such as "?a=b&c=d". Keys ignore case; reading a key
 * that is missing gives null. ToString gives "?" and the encoded pairs, or "" when there are none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace PRIVITIA.Welfare.Common
{
    [Serializable]
    public class QueryString : IEnumerable<KeyValuePair<string, string>>
    {
        private const char QUERY = '?';
        private const char SEPARATOR = '&';
        private const char SEPARATOR_VALUE = '=';

        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public QueryString()
        {
        }

        public QueryString(NameValueCollection values)
        {
            foreach (string key in values.AllKeys)
            {
                if (key != null) m_values[key] = values[key];
            }
        }

        /// <param name="encoded">Query string, for example "?a=b&amp;c=d" or "a=b&amp;c=d"</param>
        public QueryString(string encoded)
        {
            if (string.IsNullOrEmpty(encoded)) return;
            if (encoded[0] == QUERY) encoded = encoded.Substring(1);

            foreach (string item in encoded.Split(SEPARATOR))
            {
                int ix = item.IndexOf(SEPARATOR_VALUE);
                if (ix <= 0) continue;
                string key = HttpUtility.UrlDecode(item.Substring(0, ix));
                if (!m_values.ContainsKey(key))
                    m_values.Add(key, HttpUtility.UrlDecode(item.Substring(ix + 1)));
            }
        }

        /// <summary>
        /// The value of a key, null when the key is missing; setting replaces the value
        /// </summary>
        public string this[string key]
        {
            get
            {
                string value;
                return m_values.TryGetValue(key, out value) ? value : null;
            }
            set { m_values[key] = value; }
        }

        public int Count
        {
            get { return m_values.Count; }
        }

        public bool ContainsKey(string key)
        {
            return m_values.ContainsKey(key);
        }

        public void Add(string key, string value)
        {
            m_values.Add(key, value);
        }

        public bool Remove(string key)
        {
            return m_values.Remove(key);
        }

        public string GetString(string key, string defaultValue)
        {
            return this[key] ?? defaultValue;
        }

        /// <summary>
        /// Encodes as "a=b&amp;c=d"
        /// </summary>
        public string Encode()
        {
            StringBuilder result = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in m_values)
            {
                if (result.Length > 0) result.Append(SEPARATOR);
                result.Append(HttpUtility.UrlEncode(pair.Key)).Append(SEPARATOR_VALUE).Append(HttpUtility.UrlEncode(pair.Value ?? string.Empty));
            }
            return result.ToString();
        }

        public override string ToString()
        {
            return m_values.Count == 0 ? string.Empty : QUERY + Encode();
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A query string holding the keys and values of a dictionary (such as Web's QueryStrings)
        /// </summary>
        public static explicit operator QueryString(Dictionary<string, string> values)
        {
            QueryString result = new QueryString();
            foreach (KeyValuePair<string, string> pair in values)
                result[pair.Key] = pair.Value;
            return result;
        }
    }
}
