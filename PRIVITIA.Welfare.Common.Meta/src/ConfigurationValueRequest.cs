/*
 * Describes one call to the Meta service, builds its URL and sends it. The constructor fills
 * defaults: the system domain, that domain's default culture, Xml format, GET, the Lame URL style,
 * all values and the Meta service base URI. RequestUrl picks a builder by CallFormat: BuildCoolUrl
 * makes a path-style REST url, BuildLameUrl an api url with query parameters. GetResponse sends to
 * that URL, writes a body for any method but GET, and hands the reply to a
 * ConfigurationValueResponse.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;

namespace PRIVITIA.Welfare.Common.Meta
{
    public class ConfigurationValueRequest
    {
        public ConfigurationValueRequest()
        {
            this.Domain = Configuration.ConfigurationManager.SystemDomain.DomainId;
            this.Format = ConfigurationValueFormat.Xml;
            // Reads this.Domain, so it has to come after Domain is set.
            this.UICulture = Configuration.ConfigurationManager.GetDomain(this.Domain).DefaultCulture;
            this.BaseKey = string.Empty;
            this.Method = RequestMethod.GET;
            this.CallFormat = RestCallFormat.Lame;
            this.ValueFilter = Meta.ValueFilter.AllValues;
            this.BaseUrl = Configuration.ConfigurationManager.MetaServiceBaseUri.ToString();
        }
        #region public properties

        public RestCallFormat CallFormat { get; set; }
        public string Domain { get; set; }
        public string BaseKey { get; set; }
        public System.Globalization.CultureInfo UICulture { get; set; }
        public ConfigurationValueFormat Format { get; set; }
        public Meta.ValueFilter ValueFilter { get; set; }
        public Boolean Schema { get; set; } //added for getting xml schema from meta
        public RequestMethod Method { get; set; }
        public Stream RequestStream { get; set; }
        public string RequestFileName { get; set; }
        public string RequestContent { get; set; }
        public string BaseUrl { get; set; }
        public string RequestUrl
        {
            get
            {
                string result = string.Empty;
                // A CallFormat other than Cool or Lame leaves the url empty.
                switch (this.CallFormat)
                {
                    case RestCallFormat.Cool: result = BuildCoolUrl(); break;
                    case RestCallFormat.Lame: result = BuildLameUrl(); break;
                }
                return result;
            }
        }
        #endregion

        #region Private Methods

        #region Build url methods
        /// <summary>
        /// Builds a path-style REST url (domain/culture/key parts), with format and value filter
        /// appended as query string parameters when they differ from the defaults.
        /// </summary>
        /// <returns></returns>
        private string BuildCoolUrl()
        {
            // Example: Domain "D1", UICulture en-US, BaseKey "a.b", Xml format and a zero value
            // filter give BaseUrl + "REST/D1/en-US/a/b". An empty BaseKey still adds one empty
            // segment, so the path ends in "/".
            StringBuilder urlBuilder = new StringBuilder();
            //Domain
            if (this.Domain == Configuration.ConfigurationManager.SystemDomain.DomainId)
                urlBuilder.Append("System");
            else
                urlBuilder.Append(Domain);
            urlBuilder.Append("/");
            urlBuilder.Append(this.UICulture);
            foreach (string currentKey in this.BaseKey.Split('.'))
            {
                urlBuilder.Append("/");
                urlBuilder.Append(currentKey);
            }
            QueryString parameters = new QueryString();
            // With Xml format and a zero filter no query text is added; otherwise each differing
            // value is sent as its lower-case name.
            if (this.Format != ConfigurationValueFormat.Xml)
                parameters.Add("format", this.Format.ToString().ToLower());

            if ((int)this.ValueFilter != 0)
                parameters.Add("valuefilter", this.ValueFilter.ToString().ToLower());

            if (parameters.Count > 0)
                urlBuilder.Append(parameters);

            return string.Format("{0}REST/{1}", this.BaseUrl, urlBuilder);

        }

        private string BuildLameUrl()
        {
            string apiUrl = string.Empty;
            // GET reads a schema or value projection, POST and PUT inject values, and any other
            // method leaves the path empty.
            switch (this.Method)
            {
                case RequestMethod.GET: if (this.Schema) apiUrl = "schema/projection"; else apiUrl = "Values/projection"; break;
                case RequestMethod.POST:
                case RequestMethod.PUT: apiUrl = "Values/inject"; break;
            }

            QueryString queryString = new QueryString();
            // Schema requests carry neither domain nor uiculture.
            if (!this.Schema)
                queryString.Add("domain", this.Domain);

            // Reads and schema requests search with searchKey, writes name the key; BaseKey "a.b"
            // gives "a.b.*", an empty BaseKey gives "*".
            if (this.Method == RequestMethod.GET || this.Schema) 
                queryString.Add("searchKey", this.BaseKey + (this.BaseKey.Length > 0 ? ".*" : "*"));
            else
                queryString.Add("key", ((this.BaseKey.Length > 0) ? this.BaseKey + ".*" : "*"));

            if (this.UICulture != null && !this.Schema)
                queryString.Add("uiculture", this.UICulture.ToString());

            // The format is sent as the enum's numeric value, unlike the Cool url, which uses the
            // lower-case name.
            queryString.Add("format", ((int)this.Format).ToString());

            // Only value reads carry the filter and ask for empty values to be left out.
            if (this.Method == RequestMethod.GET && !this.Schema)
            {
                queryString.Add("filter", this.ValueFilter.ToString().ToLower());
                queryString.Add("includeEmptyValues", "false");
            }
            return string.Format("{0}api/{1}{2}", this.BaseUrl, apiUrl, queryString);
        }
        #endregion

        /// <summary>
        /// Get Meta REST Response
        /// </summary>
        /// <returns>ConfigurationValueResponse</returns>
        public ConfigurationValueResponse GetResponse()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.RequestUrl);
            request.Method = this.Method.ToString().ToUpperInvariant(); // Get and GET (Post and POST) are one value: either name gives the verb
            request.ContentLength = 0;// GET requests carry no body; the write methods set the real length for other methods
            // The body source is picked in order: file name, then stream, then content string;
            // with none of them set, any non-GET call throws before anything is sent.
            if (this.Method != RequestMethod.GET)
            {
                if (!string.IsNullOrEmpty(this.RequestFileName))
                    WriteRequestFromFile(request, this.RequestFileName);
                else if (this.RequestStream != null)
                    WriteRequestFromStream(request, this.RequestStream);
                else if (!string.IsNullOrEmpty(this.RequestContent))
                    WriteRequestContent(request, this.RequestContent);
                else
                    throw new ApplicationException("Request stream is not set");
            }

            // The wrapper takes over the HttpWebResponse and closes it on Dispose;
            // HttpWebRequest.GetResponse throws WebException for error statuses, so those do not
            // reach it.
            return new ConfigurationValueResponse(this, (HttpWebResponse)request.GetResponse());
        }

        /// <summary>
        /// Writes the given content to the request body as plain text
        /// </summary>
        /// <param name="request"></param>
        /// <param name="content"></param>
        private void WriteRequestContent(HttpWebRequest request, string content)
        {
            //write the content using UTF8 enconding
            byte[] bytes_content = Encoding.UTF8.GetBytes(content);
            //content length needs to be set to the byte count
            request.ContentLength = Encoding.UTF8.GetByteCount(content);

            // The body is declared as UTF-8 plain text, matching the byte count set above.
            request.ContentType = "text/plain; charset=" + Encoding.UTF8.WebName;
            
            request.Accept = "text/plain";
            // StreamWriter writes UTF-8 without a byte order mark by default, so the bytes sent
            // match ContentLength.
            using (var stream = new StreamWriter(request.GetRequestStream()))
            {
                stream.Write(Encoding.UTF8.GetString(bytes_content));
                stream.Flush();
            }
        }


        private void WriteRequestFromStream(HttpWebRequest request, Stream requestStream)
        {
            string requestContent = string.Empty;
            // Disposing the reader also closes the caller's RequestStream, so a given stream can
            // be sent only once.
            using (StreamReader sr = new StreamReader(requestStream))
            {
                requestContent = sr.ReadToEnd();
            }
            // ContentLength has to be set before GetRequestStream; it is the UTF-8 byte count,
            // which is what the StreamWriter writes. No content type is set on this path.
            request.ContentLength = Encoding.UTF8.GetByteCount(requestContent);
            using (var requestFile = new StreamWriter(request.GetRequestStream()))
            {
                requestFile.Write(requestContent);
            }
        }

        /// <summary>
        /// Works like WriteRequestFromStream, but reads the body from the file at requestFileName.
        /// </summary>
        private void WriteRequestFromFile(HttpWebRequest request, string requestFileName)
        {
            string requestContent = string.Empty;
            using (StreamReader sr = new StreamReader(requestFileName))
            {
                requestContent = sr.ReadToEnd();
            }
            request.ContentLength = Encoding.UTF8.GetByteCount(requestContent);
            using (var requestFile = new StreamWriter(request.GetRequestStream()))
            {
                requestFile.Write(requestContent);
            }
        }
        #endregion


    }
}
