/*
 * Sends a GET or POST request, described by one serialized string, through a single shared
 * HttpClient, and returns a numeric handle instead of the response. The response is kept in a
 * static map under that handle. Callers read its length with HttpGetResultLength and then fetch
 * the text once with HttpGetResult, which removes the entry. A background thread, started together
 * with the first HttpClient, drops entries older than 20 minutes. Every access to the map and to
 * the handle counter happens under a lock on the map itself, so concurrent callers can share these
 * static members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace PRIVITIA.Welfare.Titan.Net
{
    public class HttpClientHandler
    {
        /// <summary>
        /// Parses a Content-Type header value split on ';'. For example, "application/json;
        /// charset=utf-8" gives MediaType "application/json" and Charset from "utf-8". Charset
        /// stays UTF-8 when no charset segment is present, and MediaType stays null when no segment
        /// matches.
        /// </summary>
        private class ContentType
        {

            public string MediaType { get; }
            public Encoding Charset { get; } = Encoding.UTF8;

            internal ContentType(string contentType)
            {
                var types = contentType.Split(';');
                foreach (var type in types)
                {
                    if (IsMediaType(type))
                    {
                        MediaType = type;
                    }
                    else if (IsCharset(type))
                    {
                        // Takes the text after the first '='. Encoding.GetEncoding throws for an
                        // unknown name, and because HttpSend builds this object inside its try
                        // block, that failure becomes a 500 response.
                        Charset = Encoding.GetEncoding(type.Split('=')[1]);
                    }
                }
            }

            private bool IsMediaType(string type)
            {
                // The pattern is not anchored, so it matches the type anywhere inside a segment,
                // including one with leading spaces.
                var reg =  new Regex("(application|audio|image|multipart|text|video)/.*");
                return reg.Match(type).Success;
            }

            private bool IsCharset(string type)
            {
                var reg = new Regex("charset=.*");
                return reg.Match(type).Success;
            }
        }

        /// <summary>
        /// Maps each handle returned by HttpSend to its stored response until it is read by
        /// HttpGetResult or swept by Cleanup.
        /// </summary>
        private static readonly Dictionary<long, HttpResponse> ResponseMap = new Dictionary<long, HttpResponse>();
        private static readonly object LockHttpClient = new object();
        private static Thread _cleanupThread;
        
        private static HttpClient _httpClient;
        /// <summary>
        /// Creates the client lazily under a lock, so only one client and one cleanup thread are
        /// ever started.
        /// </summary>
        private static HttpClient HttpClient
        {
            get
            {
                lock (LockHttpClient)
                {
                    if (_httpClient != null)
                    {
                        return _httpClient;
                    }
                    _cleanupThread = new Thread(Cleanup) { IsBackground = true }; // the sweep must not keep the host process alive
                    _cleanupThread.Start();
                    _httpClient = new HttpClient(); 

                    return _httpClient;
                }
            }
        }

        private static void Cleanup()
        {
            while (true)
            {
                // 0x493e0 milliseconds is 300000 ms, so the sweep runs every five minutes.
                Thread.Sleep(0x493e0);
                lock (ResponseMap)
                {
                    // ToList collects the expired keys first, because removing from a Dictionary
                    // while enumerating it throws.
                    foreach (var item in ResponseMap.Where(response => response.Value.Created.AddMinutes(20.0) < DateTime.UtcNow).Select(response => response.Key).ToList())
                    {
                        ResponseMap.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Changed only inside the lock on ResponseMap. The first handle issued is 1.
        /// </summary>
        private static long _handleCounter;

        public static long HttpSend(string requestData)
        {
            // Parsing runs outside the try block, so a malformed request string throws to the
            // caller and no handle is issued.
            var httpRequest = new HttpRequest(requestData);
            HttpResponseMessage httpResponseMessage = null;
            try
            {
                // For any method other than GET or POST, nothing is sent and the null
                // httpResponseMessage is what gets stored.
                if (httpRequest.Method == "GET")
                {
                    // .Result blocks until the request completes and wraps failures in an
                    // AggregateException. That is why the catch block also appends the inner
                    // exception's message.
                    httpResponseMessage = HttpClient.GetAsync(httpRequest.Uri).Result;
                }
                else if (httpRequest.Method == "POST")
                {
                    StringContent stringContent;
                    // GetField returns an empty string for a missing header, so both a missing and
                    // a blank header fall through to the default content.
                    if (!string.IsNullOrWhiteSpace(httpRequest.GetField("Content-Type")))
                    {
                        var contentType = new ContentType(httpRequest.GetField("Content-Type"));
                        stringContent = new StringContent(httpRequest.Content, contentType.Charset, contentType.MediaType);
                    }
                    else
                    {
                        // Without a header, StringContent uses its defaults of UTF-8 and
                        // text/plain.
                        stringContent = new StringContent(httpRequest.Content);
                    }

                    httpResponseMessage = HttpClient.PostAsync(httpRequest.Uri, stringContent).Result;
                }
            }
            catch (Exception e)
            {
                var msg = "HttpClientHandler: Failed to call " + httpRequest.Uri + "\n";
                msg += "Exception: " + e.Message;
                if (e.InnerException != null)
                {
                    msg += "\nInnerException:  " + e.InnerException.Message;
                }

                // A failed call still produces a stored response, so the caller always receives a
                // handle and reads the error text through it.
                httpResponseMessage = new HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError)
                {
                    Content = new StringContent(msg)
                };
            }

            lock (ResponseMap) {
                // The increment, the store and the return all happen inside one lock, so each
                // concurrent caller gets its own handle back.
                ResponseMap[_handleCounter =_handleCounter + 1L] = new HttpResponse(httpResponseMessage);
                return _handleCounter;
            }
        }

        /// <summary>
        /// Returns 0 for an unknown, expired or already-read handle. It does not remove the entry,
        /// so it must be called before HttpGetResult.
        /// </summary>
        public static int HttpGetResultLength(long handle)
        {
            lock (ResponseMap)
            {
                if (ResponseMap.TryGetValue(handle, out var response))
                {
                    return response.Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// Reading is one-shot: the entry is removed, so a second call with the same handle returns
        /// "".
        /// </summary>
        public static string HttpGetResult(long handle)
        {
            lock (ResponseMap)
            {
                var result = "";
                if (ResponseMap.TryGetValue(handle, out var response))
                {
                    result = response.ResponseString;
                    ResponseMap.Remove(handle);
                }
                return result;
            }
        }
    }
}
