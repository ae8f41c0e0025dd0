/*
 * Starts an HttpListener on a free loopback port that answers one request with status 500 and
 * keeps the UserToken query value it was sent. The meta administration REST client is given an
 * execution context holding MetaUserToken and posts CreateDomain, which must throw WebException.
 * The test then checks two things: the token reached the server, and the trace output captured
 * meanwhile logs the request URL without the token.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents.REST;

namespace PRIVITIA.Welfare.Common.Tests
{
    /// <summary>
    /// The meta service's administration REST client, against a listener on 127.0.0.1 that takes the request
    /// </summary>
    [TestClass]
    public class AdministrationWSRestProxyTest
    {
        [TestMethod]
        public void TheUserTokenReachesTheServiceButNotTheTrace()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            // The listener joins the process-wide Trace.Listeners; it is removed in finally so a
            // failing call cannot leave it attached.
            Trace.Listeners.Add(listener);
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/meta/");
                server.Start();
                // Registered before the call so the single request is captured; the 500 reply
                // makes the client throw after the request has been sent.
                Task<string> received = server.GetContextAsync().ContinueWith(t =>
                {
                    string token = t.Result.Request.QueryString["UserToken"];
                    t.Result.Response.StatusCode = 500;
                    t.Result.Response.Close();
                    return token;
                });

                var context = new ExecutionContext();
                context.Properties["MetaUserToken"] = "secret-token-17";
                var proxy = new AdministrationWSRestProxy(new Uri("http://127.0.0.1:" + port + "/meta"), context);
                try
                {
                    Assert.ThrowsExactly<WebException>(() => proxy.CreateDomain(new CreateDomainRequest { DomainId = "d17" }));
                }
                finally
                {
                    Trace.Listeners.Remove(listener);
                }

                Assert.AreEqual("secret-token-17", received.Result);
                listener.Flush();
                // The trace must show the POST URL up to FromApplication=, so the request was
                // logged while the token was left out of the line.
                StringAssert.Contains(trace.ToString(), "[MetaAdminClient] POST: http://127.0.0.1:" + port + "/meta/api/administration/domain?FromApplication=");
                Assert.IsFalse(trace.ToString().Contains("secret-token-17"), trace.ToString());
            }
        }
    }
}
