/*
 * Tests HttpClientHandler's string interface, where a request is a run of fields, each an
 * 8-hex-digit length followed by the text, and a header count. HttpSend takes that string and
 * returns a handle; HttpGetResultLength and HttpGetResult read the result, which is encoded the
 * same way, and the result can be taken only once. One test answers through a local HttpListener
 * that echoes what it received, one calls a freed port, and one sends malformed lengths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Titan.Net;

namespace PRIVITIA.Welfare.Titan.Tests
{
    [TestClass]
    public class HttpClientHandlerTest
    {
        // A value as the caller passes it: its length in 8 hex digits, then the value.
        private static string Field(string value) => value.Length.ToString("X8") + value;

        /// <summary>
        /// The order is uri, method, version and content, then the pair count, then each header
        /// name and value. For example, Field("POST") is "00000004POST", and one Content-Type
        /// header gives the count "00000001".
        /// </summary>
        private static string Request(string uri, string method, string content, params string[] headers)
        {
            var sb = new StringBuilder(Field(uri) + Field(method) + Field("HTTP/1.1") + Field(content));
            // Headers come as name and value in turn, so half the array length is the number of
            // pairs.
            sb.Append((headers.Length / 2).ToString("X8"));
            foreach (var part in headers)
            {
                sb.Append(Field(part));
            }
            return sb.ToString();
        }

        // Reads the fields of a result back: status, reason, version, content, then the header count.
        private static List<string> Fields(string result)
        {
            var fields = new List<string>();
            var pos = 0;
            // Only the four fields before the header count are read; the headers after the count
            // are left unread.
            for (var i = 0; i < 4; i++)
            {
                var length = Convert.ToInt32(result.Substring(pos, 8), 16);
                fields.Add(result.Substring(pos + 8, length));
                pos += 8 + length;
            }
            // The header count has no length prefix; it is turned from hex into decimal text so
            // tests can compare it as a string.
            fields.Add(Convert.ToInt32(result.Substring(pos, 8), 16).ToString());
            return fields;
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose; stopping the listener frees the port for the HTTP
            // listener or for the unreachable-call test.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [TestMethod]
        public void HttpSend_PostsToEndpointAndHandsBackTheResponseOnce()
        {
            var prefix = "http://127.0.0.1:" + FreePort() + "/echo/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // GetContext blocks until a request arrives, so the server side runs on the thread
                // pool and handles exactly one request.
                var server = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding))
                    {
                        body = reader.ReadToEnd();
                    }
                    // The reply echoes the method, the content type and the body, so one field
                    // shows all that HttpSend sent.
                    var reply = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.ContentType + " " + body);
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });

                // The non-ASCII "åäö" checks that the content keeps its characters on the way out
                // and back.
                var handle = HttpClientHandler.HttpSend(Request(prefix, "POST", "hej åäö", "Content-Type", "text/plain; charset=utf-8"));
                // The wait is capped at 5 s so a hung server cannot stall the test; the assertions
                // below expose any failure.
                server.Wait(5000);

                var length = HttpClientHandler.HttpGetResultLength(handle);
                var result = HttpClientHandler.HttpGetResult(handle);
                // The reported length equals the string's character count.
                Assert.AreEqual(result.Length, length);
                var fields = Fields(result);
                Assert.AreEqual("200", fields[0]);
                Assert.AreEqual("POST text/plain; charset=utf-8 hej åäö", fields[3]);
                Assert.AreNotEqual("0", fields[4]);
                // A second read gives an empty string and a length of 0, which shows the result is
                // handed out once.
                Assert.AreEqual("", HttpClientHandler.HttpGetResult(handle));
                Assert.AreEqual(0, HttpClientHandler.HttpGetResultLength(handle));
            }
        }

        [TestMethod]
        public void HttpSend_UnreachableEndpointGivesServerError()
        {
            // Nothing listens on the freed port, so the call fails and the failure comes back as a
            // result, not an exception.
            var uri = "http://127.0.0.1:" + FreePort() + "/";
            var fields = Fields(HttpClientHandler.HttpGetResult(HttpClientHandler.HttpSend(Request(uri, "GET", ""))));
            Assert.AreEqual("500", fields[0]);
            // The error text starts with the called URI, so the failing endpoint can be seen.
            StringAssert.StartsWith(fields[3], "HttpClientHandler: Failed to call " + uri);
        }

        [TestMethod]
        public void HttpSend_RefusesMalformedField()
        {
            // a length that is not hex
            Assert.ThrowsExactly<FormatException>(() => HttpClientHandler.HttpSend("0000001Zhttp://127.0.0.1/"));
            // a length past the end of the data
            Assert.ThrowsExactly<ArgumentOutOfRangeException>(() => HttpClientHandler.HttpSend("00000040http://127.0.0.1/"));
        }
    }
}
