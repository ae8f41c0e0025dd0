using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

using PRIVITIA.Welfare.Common.Configuration;
using SysLogAgent = PRIVITIA.Welfare.Common.SysLogAgent;

namespace PRIVITIA.Welfare.Common.Diagnostics.Client
{
    /// <summary>
    /// Abstracts the messy details of calling the SysLog service API.
    /// </summary>
    internal class SysLogClient
    {
        private readonly HttpClient _client;
        private readonly string _applicationKey;
        private readonly Uri _requestUri;

        private readonly DataContractJsonSerializer _serializer;

        internal string Url { get; set; }
        internal bool LogDisabled { get; }
        internal bool WriteToFile { get; }

        public SysLogClient(string url)
        {
            WriteToFile = false;
            LogDisabled = false;
            Url = url;

            if (url.StartsWith("file://"))
            {
                if (url.Equals("file://dev/null", StringComparison.InvariantCultureIgnoreCase))
                {
                    LogDisabled = true;
                    return;
                }

                WriteToFile = true;
                return;
            }

            _applicationKey = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.ApplicationKey;

            _client = new HttpClient
            {
                BaseAddress = new Uri(url),
            };

            _requestUri = new Uri("api/syslog/v1/items", UriKind.Relative);

            _serializer = new DataContractJsonSerializer(typeof(SysLogItem[]),
                new DataContractJsonSerializerSettings
                {
                    DateTimeFormat = new DateTimeFormat("o"), // Format it as a round-trip date
                });
        }

        /// <summary>
        /// Calls the SysLog API to write items to the database.
        /// <exception cref="System.Net.Http.HttpRequestException">System.Net.Http.HttpRequestException</exception>
        /// </summary>
        /// <param name="items"></param>
        internal void WriteLogItems(System.Collections.Generic.IEnumerable<SysLogAgent.SysLogItem> items)
        {
            // don't send anything to the service, as the client wants the logs dumped to a file
            // or a black hole.
            if (WriteToFile || LogDisabled)
                return;

            var sysLogItems = items.Select(
                 (item) =>
                 {
                     return new SysLogItem(item, _applicationKey);
                 });

            var responseContent = new StringContent(Serialize(sysLogItems.ToArray()), Encoding.UTF8, "application/json");
            _client.PostAsync(_requestUri, responseContent).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Serializes the specified items to a JSON string, using UTF-8 encoding.
        /// </summary>
        /// <param name="sysLogItems"></param>
        /// <returns></returns>
        string Serialize(SysLogItem[] sysLogItems)
        {
            using (var stream = new MemoryStream())
            {
                _serializer.WriteObject(stream, sysLogItems);
                return GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Converts the specified array of bytes to a <see cref="string"/> from a UTF-8 byte stream.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        protected static string GetString(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
