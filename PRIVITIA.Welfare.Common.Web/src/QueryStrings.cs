using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Runtime.Serialization;


namespace PRIVITIA.Welfare.Common.Web
{
    /// <summary>
    /// Dictionary with support for encoding a query string such as "?a=b&c=d"
    /// </summary>
    [Serializable]
    public class QueryStrings : Dictionary<string, string>
    {
        /// <summary>
        /// Create new empty query string collection
        /// </summary>
        public QueryStrings() : 
            base(StringComparer.OrdinalIgnoreCase) { }
        
        /// <summary>
        /// Create and fill collection with keys and values from a query string
        /// </summary>
        /// <param name="encoded">Query string, for example "?a=b&c=d"</param>
        public QueryStrings(string encoded) : 
            base(StringComparer.OrdinalIgnoreCase) { Init(encoded); }

        public QueryStrings(SerializationInfo info, StreamingContext context) : 
            base(info, context) { }

        /// <summary>
        /// Look up a key and get a null string if key does not exists
        /// </summary>
        public new string this[string key]
        {
            get
            {
                string value;
                if ( !this.TryGetValue(key, out value) ) value = null;
                return value;
            }
            set { base[key] = value; }
        }

        /// <summary>
        /// Get string value for the specified key
        /// </summary>
        public string GetString(string key, string defaultValue)
        {
            string val = this[key]; 
            if (val == null) return defaultValue;
            return val;
        }
        /// <summary>
        /// Get bool value for the specified key
        /// </summary>
        public bool GetBool(string key, bool defaultValue)
        {
            string val = this[key];
            if(String.IsNullOrEmpty(val)) return defaultValue;
            return System.Convert.ToBoolean(val);
        }
        /// <summary>
        /// Get int value for the specified key
        /// </summary>
        public int GetInt(string key, int defaultValue)
        {
            string val = this[key];
            if (string.IsNullOrEmpty(val)) return defaultValue;
            return System.Convert.ToInt32(val);
        }
        /// <summary>
        /// Get enum value for the specified key
        /// </summary>
        public T GetEnum<T>(string key, T defaultValue)
        {
            string val = this[key];
            if (string.IsNullOrEmpty(val)) return defaultValue;
            return (T)Enum.Parse(typeof(T), val);
        }
        /// <summary>
        /// Get datetime value for the specified key
        /// </summary>
        public DateTime GetDateTime(string key, DateTime defaultValue)
        {
            string val = this[key];
            if (string.IsNullOrEmpty(val)) return defaultValue;
            return System.DateTime.Parse(val);
        }

        /// <summary>
        /// Fill this collection with keys and values from a query string
        /// </summary>
        /// <param name="encoded">Query string, for example "?a=b&c=d" or "a=b&c=d"</param>
        protected void Init(string encoded)
        {
            string[] arr;
            if (encoded.Length > 0 && encoded[0] == QUERY) // strip initial '?'
                arr = encoded.Substring(1).Split(SEPARATOR);
            else // query '?' missing, just parse the rest
                arr = encoded.Split(SEPARATOR);

            foreach (string item in arr)
                if (!String.IsNullOrEmpty(item))
                {
                    string[] kvarr = item.Split(new char[] { SEPARATOR_VALUE }, 2);
                    if (kvarr.Length == 2)
                    {
                        try
                        {
                            this.Add(HttpUtility.UrlDecode(kvarr[0]), HttpUtility.UrlDecode(kvarr[1]));
                        }
                        catch (ArgumentException)
                        { }
                    }
                }
        }

        /// <summary>
        /// Encode as query string like "a=b&c=d"
        /// </summary>
        public string Encode()
        {
            StringBuilder result = new StringBuilder();
            foreach (string key in this.Keys)
            {
                if (result.Length > 0) result.Append(SEPARATOR);
                string value = this[key];
                if (value == null) value = String.Empty;
                result.Append(HttpUtility.UrlEncode(key) + SEPARATOR_VALUE + HttpUtility.UrlEncode(value));
            }
            return result.ToString();
        }

        public override string ToString()
        {
            return QUERY + Encode();
        }

        /// <summary>
        /// Return &key1=val1&key2=val2... for appending to url querystring
        /// </summary>
        public string AddedFields()
        {
            return SEPARATOR + Encode();
        }

        /// <summary>
        /// Remove keys from dictionary if key starts with string parameter
        /// </summary>
        /// <param name="s">SHOULD be lowercase</param>
        public void RemoveIfStartsWith(string s)
        {
            List<string> remove = new List<string>();
            foreach (string key in this.Keys)
                if (key.StartsWith(s, StringComparison.OrdinalIgnoreCase)) remove.Add(key);
            foreach (string key in remove)
                this.Remove(key);
        }

        private const char QUERY = '?';
        private const char SEPARATOR = '&';
        private const char SEPARATOR_VALUE = '=';
    }
}
