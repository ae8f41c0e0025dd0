/*
 * Tests the repository client against a local HttpListener. Requests without the configured user's
 * Basic credentials get 401, PUTs get the status held in _putStatus, and other requests get 200. A
 * GET answered with 200 returns a small installation config XML, and error statuses return a JSON
 * errors body with a message. TestInitialize starts a fresh listener on a free port before each
 * test, and TestCleanup closes it, which ends the serving loop.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WE.Deploy.DAL;
using WE.Deploy.Manifests;

namespace WE.Deploy.Tests
{
    /// <summary>
    /// ArtifactoryRepository against an HttpListener on 127.0.0.1 that asks for the configured user
    /// (Basic auth) and answers PUTs with the status it is given.
    /// </summary>
    [TestClass]
    public class ArtifactoryRepositoryTest
    {
        private HttpListener _listener;
        private string _baseUri;
        private int _putStatus;

        [TestInitialize]
        public void Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The base URI carries the "/artifactory" path while the listener prefix is the port
            // root, so every path under it reaches ServeAsync.
            _baseUri = $"http://127.0.0.1:{port}/artifactory";
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(ServeAsync);
        }

        [TestCleanup]
        public void Stop() => _listener.Close();

        private async Task ServeAsync()
        {
            var expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("deployer:secret"));
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                var request = context.Request;
                // Credentials are checked first, so a wrong header gives 401 even for a PUT; each
                // test sets _putStatus before it publishes.
                var status = request.Headers["Authorization"] != expected ? 401 : request.HttpMethod == "PUT" ? _putStatus : 200;
                var body = status == 401 ? "{\"errors\":[{\"status\":401,\"message\":\"Bad credentials\"}]}"
                    : status != 200 ? "{\"errors\":[{\"status\":" + status + ",\"message\":\"Not enough permissions\"}]}"
                    : request.HttpMethod == "GET" ? "<IisApp><BuildId>web</BuildId></IisApp>" : string.Empty;
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = bytes.Length;
                // A HEAD answer carries no body, but its Content-Length still gives the length a
                // GET would have.
                if (request.HttpMethod != "HEAD")
                {
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                context.Response.Close();
            }
        }

        private ArtifactoryRepository Repository() =>
            new ArtifactoryRepository(new ArtifactoryConfiguration(_baseUri, "deployer", Convert.ToBase64String(Encoding.ASCII.GetBytes("secret")), "we-release"));

        [TestMethod]
        public async Task PublishManifestFailsWhenTheServerRefusesIt()
        {
            _putStatus = 403;
            var manifest = new ManifestBuilder().WithPromotionStatus("we", "Release").WithVersion("2024.2").GetManifest();

            // With 403, the message from the JSON errors body must appear in the exception, and
            // ThrowsExactly requires a plain Exception rather than a subclass.
            var error = await Assert.ThrowsExactlyAsync<Exception>(() => Repository().PublishManifestAsync(manifest));
            StringAssert.Contains(error.Message, "Not enough permissions");

            _putStatus = 201;
            // With 201, the same manifest publishes, and the returned URI lies under the release
            // repository's manifest folder for version 2024.2.
            StringAssert.StartsWith((await Repository().PublishManifestAsync(manifest)).ToString(), _baseUri + "/we-release/manifest/2024.2/");
        }

        [TestMethod]
        public async Task InstallationConfigIsDownloadedWithTheConfiguredUser()
        {
            var artifact = new ManifestBuilder().AddArtifact("web", "2024.2.7", "WE.Core.zip", "sha1", "sha256", DateTime.Today).GetArtifacts("web").Single();
            artifact.SetDownloadUri(new Uri(_baseUri + "/we-release/web/2024.2.7/WE.Core.zip"));

            var config = await Repository().GetInstallationConfigAsync(artifact);

            Assert.AreEqual("web", config.BuildId);
            // The answer body holds only BuildId, so ZipName must come from the artifact's file
            // name.
            Assert.AreEqual("WE.Core.zip", config.ZipName);
        }
    }
}
