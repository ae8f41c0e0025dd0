using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace PRIVITIA.Welfare.Titan.Net
{
    /// <summary>
    /// A response kept for the caller until fetched. ResponseString is encoded as HttpRequest reads a
    /// request: fields of 8 hex digits length and the value (status code, reason phrase, version,
    /// content), then the number of header fields and each field's name and value.
    /// </summary>
    internal class HttpResponse
    {
        public DateTime Created { get; } = DateTime.UtcNow;
        public string ResponseString { get; }

        public int Length
        {
            get { return ResponseString.Length; }
        }

        public HttpResponse(HttpResponseMessage message)
        {
            var headers = message.Headers.AsEnumerable();
            var content = string.Empty;
            if (message.Content != null)
            {
                content = message.Content.ReadAsStringAsync().Result;
                headers = headers.Concat(message.Content.Headers);
            }
            var fields = headers.ToList();

            var sb = new StringBuilder();
            Append(sb, ((int)message.StatusCode).ToString());
            Append(sb, message.ReasonPhrase ?? string.Empty);
            Append(sb, message.Version.ToString());
            Append(sb, content);
            sb.Append(fields.Count.ToString("X8"));
            foreach (var field in fields)
            {
                Append(sb, field.Key);
                Append(sb, string.Join(", ", field.Value));
            }
            ResponseString = sb.ToString();
        }

        private static void Append(StringBuilder sb, string value)
        {
            sb.Append(value.Length.ToString("X8")).Append(value);
        }
    }
}
