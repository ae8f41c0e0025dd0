/*
 * ASP.NET module that intercepts requests for a few .asmx services and relays them to URIs taken
 * from configuration. On BeginRequest it picks the target from the raw URL and copies the body and
 * most headers into an HttpWebRequest. It then writes the upstream response text and content type
 * back to the client and ends the request, so the local handler does not run. Other requests pass
 * through untouched.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

using ConfigrationManager = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager;

namespace PRIVITIA.Welfare.Common.Web
{
    public class RequestForwardModule : IHttpModule
    {
        /// <summary>
        /// Configuration reader for "*", created on the first forwarded request and reused by later
        /// requests handled by this module instance.
        /// </summary>
        PRIVITIA.Welfare.Common.Configuration.ConfigurationReader reader;

        public void Dispose()
        {

        }

        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(context_BeginRequest);
        }

        void context_BeginRequest(object sender, EventArgs e)
        {
            // Always empty here, so the target-selection block below always runs.
            string serviceUri = string.Empty;

            var application = sender as HttpApplication;

            // The check is case-insensitive on AbsoluteUri, which includes the query, so a URL
            // ending in "?wsdl" is not intercepted.
            if (!application.Request.Url.AbsoluteUri.ToLower().EndsWith("asmx".ToLower()))
            {
                return;
            }

            // This is the System.Configuration app setting; only its presence is checked, while
            // the provider URI comes from the ConfigrationManager alias.
            if (ConfigurationManager.AppSettings["MetaServiceUri"] == null)
            {
                throw new Exception("MetaService Uri must be set");
            }

            if (this.reader == null)
            {
                this.reader = ConfigrationManager.GetReader("*");
            }

            if (serviceUri.Length == 0)
            {
                // Substring matches on RawUrl are case-sensitive; an .asmx path that matches none
                // of the three returns and is handled by the normal pipeline.
                if (application.Request.RawUrl.IndexOf("SysLogWS.asmx") != -1)
                {
                    serviceUri = reader.ReadString("Common.Services.SysLog.SysLogServiceUri");
                }
                else if (application.Request.RawUrl.IndexOf("SysLogAdministrationWS.asmx") != -1)
                {
                    serviceUri = reader.ReadString("Common.Services.SysLog.SysLogAdminServiceUri");
                }
                else if ((application.Request.RawUrl.IndexOf("providerws.asmx") != -1))
                {
                    serviceUri = ConfigrationManager.MetaServiceUri.ToString() + "/providerws.asmx";
                }
                else
                {
                    return;
                }
            }

            HttpWebResponse responseForward = null;
            // WebServiceRedirect always assigns responseForward or throws, so the ContentType read
            // below has a response to read from.
            var result = this.WebServiceRedirect(application, serviceUri, out responseForward);
            application.Response.ContentEncoding = Encoding.UTF8;
            application.Response.ContentType = responseForward.ContentType;
            application.Response.Write(result);
            // Response.End ends the request so the page pipeline does not also process it.
            application.Response.End();
        }

        /// <summary>
        /// Copies the incoming request to url and returns the upstream body as text, with the
        /// upstream response in newResponse.
        /// </summary>
        private string WebServiceRedirect(HttpApplication context, string url, out HttpWebResponse newResponse)
        {
            // Reads the whole body and decodes it as UTF-8 text so it can be re-sent through a
            // StreamWriter.
            var requestBytes = context.Request.BinaryRead(context.Request.TotalBytes);
            var requestData = Encoding.UTF8.GetChars(requestBytes, 0, requestBytes.Length);

            var newRequest = (HttpWebRequest)WebRequest.Create(url);
            // Redirects are not followed, so an upstream 3xx response is passed back to the caller
            // as it is.
            newRequest.AllowAutoRedirect = false;
            newRequest.ContentLength = context.Request.ContentLength;
            newRequest.ContentType = context.Request.ContentType;
            newRequest.UseDefaultCredentials = true;
            newRequest.UserAgent = ".NET Web Proxy";
            newRequest.Referer = url;
            newRequest.Method = context.Request.RequestType;

            if (context.Request.AcceptTypes != null && context.Request.AcceptTypes.Length > 0)
            {
                newRequest.MediaType = context.Request.AcceptTypes[0];
            }

            string header;
            string value;
            foreach (string key in context.Request.Headers.Keys)
            {
                header = key;
                value = context.Request.Headers[key];
                // HttpWebRequest rejects restricted headers set through Headers, so those are
                // mapped onto properties; expect, cookie and host are dropped, and all other
                // headers are copied as they are.
                switch (header.ToLower())
                {
                    case "connection":
                        newRequest.KeepAlive = value == "Keep-Alive";
                        break;
                    case "accept":
                        newRequest.Accept = value;
                        break;
                    case "if-modified-since":
                        // A malformed If-Modified-Since value throws FormatException and aborts
                        // the forward.
                        newRequest.IfModifiedSince = DateTime.Parse(value);
                        break;
                    case "content-length":
                        newRequest.ContentLength = int.Parse(value);
                        break;
                    case "content-type":
                        newRequest.ContentType = value;
                        break;
                    case "user-agent":
                        newRequest.UserAgent = value;
                        break;
                    case "referer":
                        newRequest.Referer = value;
                        break;
                    case "expect":
                        break;
                    case "cookie":
                        break;
                    case "host":
                        break;
                    default:
                        newRequest.Headers[header] = value;
                        break;
                }
            }


            // Only POST sends a body; for other methods no request stream is opened.
            if (newRequest.Method.ToLower() == "post")
            {
                using (var sw = new StreamWriter(newRequest.GetRequestStream()))
                {
                    sw.Write(requestData);
                    sw.Flush();
                    sw.Close();
                }
            }

            var result = "";

            try
            {
                newResponse = (HttpWebResponse)newRequest.GetResponse();
                using (var reader = new StreamReader(newResponse.GetResponseStream()))
                {
                    result = reader.ReadToEnd();

                    reader.Close();
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    throw;
                }

                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    newResponse = (HttpWebResponse)ex.Response;
                    result = reader.ReadToEnd();

                    reader.Close();
                }
            }

            return result;
        }
    }
}
