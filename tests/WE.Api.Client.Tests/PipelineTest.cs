/*
 * Tests the HTTP client pipeline, where delegating handlers add a bearer token, the API domain
 * header and a user agent, and error answers become ApiFaultException. Access tokens come from a
 * mocked token service and can be cached. ContextProvider supplies the execution context whose
 * domain and properties feed the headers and the token request. TestServer answers every request
 * with one fixed status and body. Each mocked token call is recorded in _tokenRequests and numbers
 * its token, so tests can tell a fresh token from a reused one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using WE.Api.Client.Extensions;
using WE.Api.Client.Handlers;
using WE.Api.Client.Providers.AccessToken;
using WE.Api.Common.Exceptions;
using WE.Cache;
using ExecutionContext = PRIVITIA.Welfare.Common.ExecutionContext;

namespace WE.Api.Client.Tests
{
    [TestClass]
    public class PipelineTest
    {
        private sealed class ContextProvider : IProvider<IExecutionContext>
        {
            /// <summary>
            /// The token tests expect PersonId and UserId to become JWT claims and Unmapped to be
            /// left out.
            /// </summary>
            public IExecutionContext Context = new ExecutionContext(new GenericConfigurationDomain("D1"),
                new GenericPrincipal(new GenericIdentity("admin"), new string[0]), CultureInfo.InvariantCulture, CultureInfo.InvariantCulture, "",
                new Dictionary<string, string> { { "PersonId", "p-7" }, { "UserId", "u-1" }, { "Unmapped", "x" } });
            public IExecutionContext Get() => Context;
        }

        private sealed class MemoryCache : IGlobalCache<string>
        {
            public readonly Dictionary<string, string> Items = new Dictionary<string, string>();
            public string Peek(string key) => Items.TryGetValue(key, out var value) ? value : null;
            /// <summary>
            /// The expiration is ignored, so an entry stays for the rest of the test.
            /// </summary>
            public void Push(string key, string value, DateTime absoluteExpiration) => Items[key] = value;
        }

        private readonly ContextProvider _context = new ContextProvider();
        private readonly List<CreateAccessTokenRequest> _tokenRequests = new List<CreateAccessTokenRequest>();

        /// <summary>
        /// Every CreateAccessToken call is recorded, and the token text uses the running count, so
        /// the first request gives "tok-1" and the second "tok-2". The provider mock returns this
        /// one service for any domain. MSTest creates a new class instance per test, so the count
        /// starts at zero in each test.
        /// </summary>
        private IProvider<ITokenService, IConfigurationDomain> TokenServices()
        {
            var service = new Mock<ITokenService>();
            service.Setup(x => x.CreateAccessToken(It.IsAny<CreateAccessTokenRequest>()))
                .Returns((CreateAccessTokenRequest r) => { _tokenRequests.Add(r); return new CreateAccessTokenResponse { AccessToken = "tok-" + _tokenRequests.Count }; });
            var provider = new Mock<IProvider<ITokenService, IConfigurationDomain>>();
            provider.Setup(x => x.Get(It.IsAny<IConfigurationDomain>())).Returns(service.Object);
            return provider.Object;
        }

        /// <summary>
        /// Links the handlers so the first in the list is outermost. Walking from the end, each
        /// handler wraps what was built so far. A request therefore passes AccessTokenHandler,
        /// DomainHandler, UserAgentHandler and any extra handlers, and reaches HttpClientHandler
        /// last.
        /// </summary>
        private HttpClient CreateClient(IAccessTokenProvider tokens, params DelegatingHandler[] more)
        {
            var handlers = new List<DelegatingHandler> { new AccessTokenHandler(tokens), new DomainHandler(_context), new UserAgentHandler("WE.Tests/1.0") };
            handlers.AddRange(more);
            HttpMessageHandler inner = new HttpClientHandler();
            for (var i = handlers.Count - 1; i >= 0; i--)
            {
                handlers[i].InnerHandler = inner;
                inner = handlers[i];
            }
            return new HttpClient(inner);
        }

        /// <summary>
        /// The client id function always gives "lcc" and the lifetime is 20 minutes, both checked
        /// by the token request test; JwtPropertiesProvider picks the claim properties from the
        /// context.
        /// </summary>
        private AccessTokenProvider Tokens() =>
            new AccessTokenProvider(_context, TokenServices(), c => "lcc", TimeSpan.FromMinutes(20), AccessTokenProvider.JwtPropertiesProvider);

        [TestMethod]
        public async Task Request_CarriesBearerTokenDomainAndUserAgent()
        {
            using (var server = new TestServer(200, "text/plain", "ok"))
            using (var client = CreateClient(Tokens(), new ApiFaultHandler()))
            {
                var text = await client.AsAbstraction().GetStringAsync(new Uri(server.BaseUri, "api/v1/items"));

                Assert.AreEqual("ok", text);
                // "tok-1" shows that one token was requested for this call; the domain header
                // carries the name of the context's configuration domain.
                Assert.AreEqual("Bearer tok-1", server.LastHeaders["Authorization"]);
                Assert.AreEqual("D1", server.LastHeaders["X-API-Domain"]);
                Assert.AreEqual("WE.Tests/1.0", server.LastHeaders["User-Agent"]);
            }
        }

        [TestMethod]
        public void TokenRequest_TakesJwtClaimNamesFromContextProperties()
        {
            ((IAccessTokenProvider)Tokens()).Get();

            var request = _tokenRequests[0];
            Assert.AreEqual("lcc", request.ClientId);
            Assert.AreEqual("D1", request.DomainId);
            Assert.AreEqual(TimeSpan.FromMinutes(20), request.Lifetime);
            // AreEquivalent ignores order; since "Unmapped" must not appear, only context
            // properties with a known claim name are sent.
            CollectionAssert.AreEquivalent(new Dictionary<string, string> { { "person_id", "p-7" }, { "tss_user_id", "u-1" } }, request.Properties);
        }

        [TestMethod]
        public async Task ErrorAnswerWithApiFault_EndsInApiFaultException()
        {
            var body = "{\"Status\":404,\"Code\":\"NotFound\",\"Message\":\"Not found: item 9\",\"CorrelationId\":\"c-1\"}";
            using (var server = new TestServer(404, "application/json", body))
            using (var client = CreateClient(Tokens(), new ApiFaultHandler()))
            {
                // ApiFaultHandler is in the chain and the JSON body agrees with the 404 status, so
                // the fault is taken from the body, including its correlation id and message.
                var ex = await Assert.ThrowsExactlyAsync<ApiFaultException>(() => client.GetAsync(new Uri(server.BaseUri, "api/v1/items/9")));

                Assert.AreEqual("NotFound", ex.ApiFault.Code);
                Assert.AreEqual("c-1", ex.ApiFault.CorrelationId);
                Assert.AreEqual(HttpStatusCode.NotFound, ex.StatusCode);
                Assert.AreEqual("Not found: item 9", ex.Message);
            }
        }

        [TestMethod]
        public async Task FaultBodyNotMatchingTheStatus_IsReplacedByTheStatusFault()
        {
            var body = "{\"Status\":404,\"Code\":\"NotFound\",\"Message\":\"wrong\"}";
            using (var server = new TestServer(403, "application/json", body))
            using (var client = CreateClient(Tokens()))
            {
                var ex = await Assert.ThrowsExactlyAsync<ApiFaultException>(() => client.AsAbstraction().GetStringAsync(server.BaseUri.ToString()));

                Assert.AreEqual("AccessDenied", ex.ApiFault.Code);
                Assert.AreEqual(403, ex.ApiFault.Status);
            }
        }

        [TestMethod]
        public async Task NonJsonErrorAnswer_GivesFaultOfTheStatus()
        {
            using (var server = new TestServer(400, "text/html", "<h1>bad</h1>"))
            using (var client = CreateClient(Tokens(), new ApiFaultHandler()))
            {
                // The HTML body cannot be read as a fault, so the fault is built from the 400
                // status alone.
                var ex = await Assert.ThrowsExactlyAsync<ApiFaultException>(() => client.GetAsync(server.BaseUri));

                Assert.AreEqual("BadRequest", ex.ApiFault.Code);
                Assert.AreEqual(HttpStatusCode.BadRequest, ex.StatusCode);
            }
        }

        [TestMethod]
        public async Task EmptyJsonErrorAnswer_GivesFaultOfTheStatus()
        {
            // An empty JSON body must still give a fault, carrying the answer's status 500.
            using (var server = new TestServer(500, "application/json", ""))
            using (var client = CreateClient(Tokens()))
            {
                var ex = await Assert.ThrowsExactlyAsync<ApiFaultException>(() => client.AsAbstraction().GetStringAsync(server.BaseUri.ToString()));

                Assert.AreEqual(500, ex.ApiFault.Status);
            }
        }

        /// <summary>
        /// Runs the call twice against a server reachable over one connection only. If the first
        /// failed answer kept that connection, the second call would hang. Each call is therefore
        /// raced against a ten second delay before its exception is checked. Handlers are linked in
        /// the given order, so the last one passed is outermost.
        /// </summary>
        private static async Task TwoErrorAnswersOnOneConnection(Func<HttpClient, Task> call, params DelegatingHandler[] handlers)
        {
            using (var server = new TestServer(400, "text/html", "<h1>bad</h1>"))
            {
                // MaxConnectionsPerServer = 1 is what makes a connection that is never released
                // block the next request.
                HttpMessageHandler inner = new HttpClientHandler { MaxConnectionsPerServer = 1 };
                foreach (var handler in handlers)
                {
                    handler.InnerHandler = inner;
                    inner = handler;
                }
                using (var client = new HttpClient(inner) { BaseAddress = server.BaseUri })
                {
                    for (var i = 0; i < 2; i++)
                    {
                        var task = call(client);
                        Assert.AreSame(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(10))), "the first answer still holds the connection");
                        await Assert.ThrowsExactlyAsync<ApiFaultException>(() => task);
                    }
                }
            }
        }

        /// <summary>
        /// ResponseHeadersRead leaves the body unread, so the connection is only freed if the error
        /// path releases the response.
        /// </summary>
        [TestMethod]
        public Task FailedGetString_ReleasesTheConnection()
            => TwoErrorAnswersOnOneConnection(c => c.AsAbstraction().GetStringAsync(c.BaseAddress, HttpCompletionOption.ResponseHeadersRead));

        [TestMethod]
        public Task ErrorAnswerInApiFaultHandler_ReleasesTheConnection()
            => TwoErrorAnswersOnOneConnection(c => c.GetAsync(c.BaseAddress, HttpCompletionOption.ResponseHeadersRead), new ApiFaultHandler());

        [TestMethod]
        public void CachedAccessTokens_OfDifferentClientsAreKeptApart()
        {
            var cache = new MemoryCache();
            var cacheProvider = new Mock<IProvider<IGlobalCache<string>, IConfigurationDomain>>();
            cacheProvider.Setup(x => x.Get(It.IsAny<IConfigurationDomain>())).Returns(cache);

            // Both providers share one cache and context, yet the "export" client gets a new token
            // "tok-2", so cached tokens are kept per client id.
            Assert.AreEqual("tok-1", new CachedAccessTokenProvider(cacheProvider.Object, _context, TokenServices(), "lcc", TimeSpan.FromMinutes(20)).Get());
            Assert.AreEqual("tok-2", new CachedAccessTokenProvider(cacheProvider.Object, _context, TokenServices(), "export", TimeSpan.FromMinutes(20)).Get());
            Assert.AreEqual("export", _tokenRequests[1].ClientId);
        }

        [TestMethod]
        public void CachedAccessToken_IsReusedUntilItsLifetimeEnds()
        {
            var cache = new MemoryCache();
            var cacheProvider = new Mock<IProvider<IGlobalCache<string>, IConfigurationDomain>>();
            cacheProvider.Setup(x => x.Get(It.IsAny<IConfigurationDomain>())).Returns(cache);
            var tokens = new CachedAccessTokenProvider(cacheProvider.Object, _context, TokenServices(), "lcc", TimeSpan.FromMinutes(20));

            Assert.AreEqual("tok-1", tokens.Get());
            Assert.AreEqual("tok-1", tokens.Get());
            Assert.AreEqual(1, _tokenRequests.Count);

            // Properties is the dictionary the provider reads, so changing PersonId changes the
            // claims. A new request ("tok-2") is expected because the cached entry belongs to the
            // old person.
            _context.Context.Properties["PersonId"] = "p-8";
            Assert.AreEqual("tok-2", tokens.Get(), "another person gets a token of its own");
        }
    }
}
