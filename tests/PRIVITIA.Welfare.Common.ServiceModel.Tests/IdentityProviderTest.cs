/*
 * Starts one IdentityProviderServer on a loopback port, with a random base64 HMAC key and a store
 * that holds user anna. It writes two meta XML files that differ only in the
 * System_UseRestIpService value. OverWcfThenRest points ConfigurationManager at each file in turn
 * and yields, so every test body runs once per file against the same server. The bodies drive
 * IdentityFactory, ArtifactService, TokenService and IdentityAuthorityService and check the
 * identities, artifacts, tokens and authentication results they return. ClassCleanup disposes the
 * server and deletes the temporary directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using IdentityProvider;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.ServiceModel.Security;

namespace PRIVITIA.Welfare.Common.ServiceModel.Tests
{
    /// <summary>
    /// PRIVITIA.Welfare.Common.ServiceModel's identity-provider facades against the IdentityProvider stand-in on 127.0.0.1, found through the
    /// meta address keys Public.Address.idp and .token of a file:// meta source, once over WCF and once over
    /// REST (the feature System_UseRestIpService).
    /// </summary>
    [TestClass]
    public class IdentityProviderTest
    {
        private static IdentityProviderServer _server;
        private static string _directory;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped at once so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // A new key on every run, written into both meta files, so the clients and the server
            // share it.
            var hmacKey = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            var store = new IdentityStore("idp");
            // The password and roles given here are the ones
            // AuthorityAnswersFromTheUsersGivenAtStart expects back, with Admin before Reader.
            store.AddUser("anna", "secret", new[] { "Admin", "Reader" });
            _server = new IdentityProviderServer(port, store, hmacKey);

            // A unique name per run, so parallel runs do not share meta files.
            _directory = Path.Combine(Path.GetTempPath(), "idptest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            foreach (var rest in new[] { false, true })
            {
                // Each file points idp and token at the same server URL. The feature value is the
                // lower-cased bool, e.g. true is written as "true".
                File.WriteAllText(Meta(rest), @"<Meta>
  <Common><Services><SysLog><SysLogServiceUri>file://dev/null</SysLogServiceUri></SysLog>
    <IdentityProvider><Hmac><Key>" + hmacKey + @"</Key></Hmac></IdentityProvider></Services>
    <Features><System_UseRestIpService>" + rest.ToString().ToLowerInvariant() + @"</System_UseRestIpService></Features></Common>
  <Public><Address><idp>" + _server.Url + "</idp><token>" + _server.Url + @"</token></Address></Public>
</Meta>");
            }
        }

        [ClassCleanup]
        public static void StopServer()
        {
            // The null-conditional covers a ClassInitialize that failed before the server was
            // created.
            _server?.Dispose();
            Directory.Delete(_directory, true);
        }

        private static string Meta(bool rest) => Path.Combine(_directory, rest ? "rest.xml" : "wcf.xml");

        /// <summary>
        /// The iterator is lazy, so the configuration is switched just before each yield. The
        /// caller's loop body therefore sees the matching file: first wcf.xml, then rest.xml.
        /// MetaServiceLocal is cleared on every pass, before the new URI is set.
        /// </summary>
        private static IEnumerable<bool> OverWcfThenRest()
        {
            foreach (var rest in new[] { false, true })
            {
                ConfigurationManager.MetaServiceLocal = null;
                ConfigurationManager.MetaServiceUri = new Uri(Meta(rest));
                yield return rest;
            }
        }

        [TestMethod]
        public void ArtifactsResolveOnceToTheirIdentities()
        {
            foreach (var rest in OverWcfThenRest())
            {
                var factory = new IdentityFactory(ConfigurationManager.SystemDomainId);
                // anna is created as a principal with a role and bo as a plain identity, so the
                // resolved tokens show one role list with Admin and one without.
                var anna = factory.CreatePrincipal(_server.Url, new Dictionary<string, string> { { "UserId", "anna" }, { "Roles", "Admin" } });
                var bo = factory.CreateIdentity(_server.Url, new Dictionary<string, string> { { "UserId", "bo" } });
                var artifacts = new ArtifactService();
                var forAnna = artifacts.CreateArtifact(anna);
                var forBo = artifacts.CreateArtifact(bo);

                // The artifacts are resolved in the reverse order of their creation.
                var token = artifacts.ResolveArtifact(forBo);
                Assert.AreEqual(bo, token.IdentityKey, "rest: " + rest);
                Assert.AreEqual("bo", token.Properties["UserId"]);
                token = artifacts.ResolveArtifact(forAnna);
                Assert.AreEqual("anna", token.Properties["UserId"]);
                CollectionAssert.AreEqual(new[] { "Admin" }, token.Roles);
                // A second resolve of the same artifact is refused. Only the WCF pass also checks
                // the error id.
                var refused = Assert.Throws<CommonException>(() => artifacts.ResolveArtifact(forAnna));
                if (!rest)
                    Assert.AreEqual((int)ErrorId.ArtifactDoesntExist, refused.ErrorId);

                // The same round trip, made through the artifact methods on the identity key
                // itself.
                Assert.AreEqual("bo", bo.CreateArtifact().ResolveArtifact().Properties["UserId"], "ArtifactClient, rest: " + rest);
            }
            // This runs after the loop, with rest.xml still configured. An empty key fails with
            // the ArtifactService-typed exception, whose message contains "Empty string.".
            var empty = Assert.ThrowsExactly<CommonException<ArtifactService>>(() => new ArtifactService().CreateArtifact(string.Empty));
            StringAssert.Contains(empty.Message, "Empty string.");
        }

        [TestMethod]
        public void TokensAreIssuedForTheIdentityAskedFor()
        {
            foreach (var rest in OverWcfThenRest())
            {
                var tokens = new TokenService(ConfigurationManager.SystemDomainId);
                // Both tokens are created for "lcc" with a twenty-minute lifetime. anna's scope
                // string is "read write" and bo's is "read".
                var anna = tokens.CreateAccessToken("lcc", TimeSpan.FromMinutes(20), new Dictionary<string, string> { { "UserId", "anna" } }, "read write");
                var bo = tokens.CreateAccessToken("lcc", TimeSpan.FromMinutes(20), new Dictionary<string, string> { { "UserId", "bo" } }, "read");

                Assert.AreEqual("anna", tokens.VerifyAccessToken(anna, "write").Properties["UserId"], "rest: " + rest);
                Assert.AreEqual("bo", tokens.VerifyAccessToken(bo, "read", "lcc").Properties["UserId"]);
                // bo asks for "write", which his scope lacks, and is refused with the store's
                // InvalidToken id.
                var refused = Assert.ThrowsExactly<CommonException<TokenService>>(() => tokens.VerifyAccessToken(bo, "write"));
                Assert.AreEqual(IdentityStore.InvalidToken, refused.ErrorId);
            }
        }

        [TestMethod]
        public void AuthorityAnswersFromTheUsersGivenAtStart()
        {
            foreach (var rest in OverWcfThenRest())
            {
                // The authority is rebuilt on every pass, after the configuration switch.
                var authority = new IdentityAuthorityService(new Uri(_server.Url));
                var credentials = new Dictionary<string, string> { { "Domain", "test" }, { "UserId", "anna" }, { "Password", "secret" } };
                // The roles come back joined by commas in the order AddUser gave them:
                // "Admin,Reader".
                var response = authority.Authenticate(new AuthenticationMessage { Method = "TSS", UserCredentials = credentials });
                Assert.AreEqual(AuthenticationResponseStatus.Success, response.Status, "rest: " + rest);
                Assert.AreEqual("anna", response.UserProperties["Identity"]);
                Assert.AreEqual("Admin,Reader", response.UserProperties["Roles"]);

                // Only the password in the same dictionary changes, so the failure is caused by
                // the wrong password alone.
                credentials["Password"] = "guess";
                response = authority.Authenticate(new AuthenticationMessage { Method = "TSS", UserCredentials = credentials });
                Assert.AreEqual(AuthenticationResponseStatus.Failure, response.Status);
            }
        }

        [TestMethod]
        public void RemovedIdentityNoLongerExists()
        {
            foreach (var rest in OverWcfThenRest())
            {
                var factory = new IdentityFactory(ConfigurationManager.SystemDomainId);
                // A new key is created on each pass, so the removal in the first pass has no
                // effect on the second.
                var key = factory.CreateIdentity(_server.Url, new Dictionary<string, string> { { "UserId", "cecilia" } });
                Assert.IsTrue(factory.ExistsIdentity(key), "rest: " + rest);
                factory.RemoveIdentity(key);
                Assert.IsFalse(factory.ExistsIdentity(key));
            }
        }
    }
}
