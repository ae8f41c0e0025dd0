using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Xml;

namespace PRIVITIA.Welfare.Common.Web.Services
{
    public static class WebServiceRequest
    {
        private const string SOAP_ACTION = "SOAPAction";
        private const string HTTP_POST = "POST";
        private const string SOAP_CONTENT_TYPE = "text/xml";
        private const string SOAP_BODY_TAGNAME = "soap:Body";

        /// <summary>
        /// Gets the soap XML response stream returned by Web Service after request was raised with the given XML
        /// </summary>
        /// <param name="serviceUrl">Web service url</param>
        /// <param name="serviceRequestFilePath">Path of the xml file containing the soap service request</param>
        /// <returns>Response Stream</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static Stream GetServiceResponseStream(string serviceUrl, string serviceRequestFilePath)
        {
            XmlDocument requestXml = new XmlDocument();
            requestXml.Load(serviceRequestFilePath);

            return GetServiceResponseStream(serviceUrl, requestXml);
        }

        /// <summary>
        /// Gets the soap XML response stream returned by Web Service after request was raised with the given XML
        /// </summary>
        /// <param name="serviceUrl">Web service url</param>
        /// <param name="serviceRequest">xml document containing the soap service request</param>
        /// <returns>Response Stream</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static Stream GetServiceResponseStream(string serviceUrl, XmlDocument serviceRequest)
        {
            XmlNode wsRequest = serviceRequest.GetElementsByTagName(SOAP_BODY_TAGNAME)[0].ChildNodes[0];
            string action = wsRequest.NamespaceURI + "/" + wsRequest.Name;

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(serviceUrl);
            request.Headers.Add(SOAP_ACTION, action);
            request.Method = HTTP_POST;
            request.ContentType = SOAP_CONTENT_TYPE;
            request.Accept = SOAP_CONTENT_TYPE;

            using (Stream requestStream = request.GetRequestStream())
            {
                using (StreamWriter requestStreamWriter = new StreamWriter(requestStream))
                {
                    requestStreamWriter.Write(serviceRequest.OuterXml);
                }
            }

            return request.GetResponse().GetResponseStream();
        }

    }
}
