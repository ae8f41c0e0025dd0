/*
 * Shared helpers for the REST clients. GetHttpResponse fetches a response and lets 400 replies
 * through instead of throwing. DeserializeException turns a 400 body of Status=... and Message=...
 * lines into a CommonException. Callers check for 400 and try DeserializeException, falling back
 * to their own status-code exception when it returns false.
 */
using System;
using System.IO;
using System.Net;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class RestServiceBase
    {
        protected static HttpWebResponse GetHttpResponse(HttpWebRequest webRequest)
        {
            try
            {
                return (HttpWebResponse)webRequest.GetResponse();
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                // Only a 400 is returned; any other error status, or a failure with no response,
                // rethrows the WebException.
                if (response == null || response.StatusCode != HttpStatusCode.BadRequest)
                    throw;
                return response;
            }
        }

        protected static bool DeserializeException(HttpWebResponse response, out Exception exception)
        {
            exception = null;
            try
            {
                // Reads and disposes the response stream, so the body cannot be read again by the
                // caller afterwards.
                using (var responseStream = response.GetResponseStream())
                using (var reader = new StreamReader(responseStream))
                {
                    string line;
                    string message = null;
                    string status = null;
                    while((line = reader.ReadLine()) != null)
                    {
                        // Split at the first equals sign only, so a message containing = stays
                        // whole; lines without = are ignored.
                        var keyValue = line.Split(new[] { '=' }, 2);
                        if(keyValue.Length == 2)
                        {
                            switch (keyValue[0])
                            {
                                // Keys are case-sensitive and later lines overwrite earlier ones;
                                // a Status value that is not an integer is ignored.
                                case "Status":
                                    int code;
                                    if(int.TryParse(keyValue[1], out code))
                                    {
                                        status = string.Format("{0}", code);
                                    }
                                    break;
                                case "Message":
                                    message = keyValue[1].Trim();
                                    break;
                            }
                        }
                        
                    }
                    // Both fields are required, e.g. Status=12 and Message= Invalid input  give a
                    // CommonException with message Invalid input and code 12.
                    if(message != null && status != null)
                    {
                        exception = new CommonException(message, int.Parse(status));
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }
    }    
}
