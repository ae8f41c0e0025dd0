/*
 * Starts an IdentityProviderServer with an empty IdentityStore and points ConfigurationManager at
 * a single meta file with System_UseRestIpService set to true, so every client call goes over
 * REST. Each test does one operation successfully, then repeats it so the server refuses. It
 * checks that the thrown CommonException wraps an inner CommonException carrying the server's
 * error id. The configuration is set once in ClassInitialize and is not put back in ClassCleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using IdentityProvider;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.ServiceModel.Tests
{
    /// <summary>
    /// The REST clients (the feature System_UseRestIpService) against the IdentityProvider stand-in: a
    /// refusal answered with 400 and the lines Status= and Message= reaches the caller as the service's error.
    /// </summary>
    [TestClass]
    public class RestRefusalTest
    {
        private static IdentityProviderServer _server;
        private static string _directory;

        [ClassInitialize]
        public static void StartServer(TestContext context)
        {
            // The listener is used only to find a free port, and it is stopped before the server
            // binds that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var hmacKey = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            _server = new IdentityProviderServer(port, new IdentityStore("idp"), hmacKey);
            _directory = Path.Combine(Path.GetTempPath(), "idprest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            var meta = Path.Combine(_directory, "rest.xml");
            File.WriteAllText(meta, @"<Meta>
  <Common><Services><SysLog><SysLogServiceUri>file://dev/null</SysLogServiceUri></SysLog>
    <IdentityProvider><Hmac><Key>" + hmacKey + @"</Key></Hmac></IdentityProvider></Services>
    <Features><System_UseRestIpService>true</System_UseRestIpService></Features></Common>
  <Public><Address><idp>" + _server.Url + "</idp><token>" + _server.Url + @"</token></Address></Public>
</Meta>");
            // MetaServiceLocal is cleared before the URI is set, the same steps
            // IdentityProviderTest takes when it switches files.
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = new Uri(meta);
        }

        [ClassCleanup]
        public static void StopServer()
        {
            _server?.Dispose();
            Directory.Delete(_directory, true);
        }

        [TestMethod]
        public void RemovingAnUnknownIdentityGivesTheServiceError()
        {
            var factory = new IdentityFactory(ConfigurationManager.SystemDomainId);
            var key = factory.CreateIdentity(_server.Url, new Dictionary<string, string> { { "UserId", "dora" } });
            // The first removal succeeds; the next one targets a key the server no longer has.
            factory.RemoveIdentity(key);

            var x = Assert.Throws<CommonException>(() => factory.RemoveIdentity(key));

            // The cast uses "as", so a missing inner exception, or one of another type, becomes
            // null, and the assert message shows that type.
            var inner = x.InnerException as CommonException;
            Assert.IsNotNull(inner, "inner: " + x.InnerException?.GetType());
            Assert.AreEqual((int)ErrorId.InvalidArgument, inner.ErrorId);
            StringAssert.Contains(inner.Message, "No identity with the key");
        }

        [TestMethod]
        public void ResolvingAResolvedArtifactGivesTheServiceError()
        {
            var key = new IdentityFactory(ConfigurationManager.SystemDomainId).CreateIdentity(_server.Url, new Dictionary<string, string> { { "UserId", "erik" } });
            var artifacts = new ArtifactService();
            var artifact = artifacts.CreateArtifact(key);
            // Resolving uses up the artifact, so the next resolve is refused with
            // ArtifactDoesntExist.
            artifacts.ResolveArtifact(artifact);

            var x = Assert.Throws<CommonException>(() => artifacts.ResolveArtifact(artifact));

            var inner = x.InnerException as CommonException;
            Assert.IsNotNull(inner, "inner: " + x.InnerException?.GetType());
            Assert.AreEqual((int)ErrorId.ArtifactDoesntExist, inner.ErrorId);
        }
    }
}
