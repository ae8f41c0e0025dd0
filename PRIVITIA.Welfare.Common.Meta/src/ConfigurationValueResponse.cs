/*
 * Wraps the HttpWebResponse of a ConfigurationValueRequest and reads its body as text or XML,
 * choosing the text encoding from the request's format. Dispose closes the response and clears it,
 * after which StatusCode and the readers throw NullReferenceException.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Xml;

namespace PRIVITIA.Welfare.Common.Meta
{
    /// <summary>
    /// Representation of a response from a request to Meta Service ConfigurationValue API
    /// </summary>
    public class ConfigurationValueResponse : IDisposable
    {
        public ConfigurationValueResponse(ConfigurationValueRequest request, HttpWebResponse response)
        {
            if (response == null)
                throw new ArgumentNullException("Reponse object is null");
            this._response = response;
            this.Request = request;
        }

        #region public members
        public ConfigurationValueRequest Request { get; private set; }
        public void Dispose()
        {
            if (this._response != null)
            {
                this._response.Close();
                this._response = null;
            }
        }
        public HttpStatusCode StatusCode { get { return this._response.StatusCode; } }
        public Stream ResponseStream { get { return this._response.GetResponseStream(); } }

        public Encoding Encoding
        {
            get
            {
                // CSV bodies are decoded as UTF-32, every other format as UTF-8.
                if (this.Request.Format == ConfigurationValueFormat.CSV)
                    return Encoding.UTF32;
                else
                    return System.Text.Encoding.UTF8;
            }
        }

        public string ReadToEnd()
        {
            // Disposing the reader closes the response stream as well.
            using (StreamReader reader = new StreamReader(this.ResponseStream, this.Encoding))
            {
                return reader.ReadToEnd();
            }
        }


        public XmlDocument ReadXml()
        {
            XmlDocument doc = new XmlDocument();
            // Loads the text through ReadToEnd, so it reads the same stream; a body that is not
            // well-formed XML throws XmlException.
            doc.LoadXml(ReadToEnd());
            return doc;
        }
        #endregion

        #region private members
        private HttpWebResponse _response;
        #endregion
    }
}
