using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Tests
{
    /// <summary>
    /// ArtifactsDownloader as the Control Center's update runs it: the manifest's artifacts downloaded into the media folder,
    /// from an artifact source served on 127.0.0.1 (the repository gives each artifact its address there).
    /// </summary>
    [TestClass]
    public class ArtifactsDownloaderTests
    {
        private HttpListener _listener;
        private string _prefix;
        private string _folder;

        /// <summary>What the source serves: an artifact's bytes by its id; any other id is 404.</summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte[]> _files = new System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>();

        [TestInitialize]
        public void StartSource()
        {
            _folder = Path.Combine(Path.GetTempPath(), "ad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener = new HttpListener();
            _listener.Prefixes.Add(_prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        [TestCleanup]
        public void StopSource()
        {
            _listener.Close();
            Directory.Delete(_folder, true);
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                var name = context.Request.Url.AbsolutePath.TrimStart('/');
                if (!_files.TryGetValue(name, out var content))
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                }
                else
                {
                    context.Response.ContentLength64 = content.Length;
                    context.Response.OutputStream.Write(content, 0, content.Length);
                    context.Response.Close();
                }
            }
        }

        private ArtifactsDownloader Downloader(params string[] artifactIds)
        {
            var build = new Build { Id = "WE.Platform.Test", Version = "1.0.0" };
            build.Artifacts = Array.ConvertAll(artifactIds, id => new BuildArtifact { Id = id, Type = ArtifactType.Web, Roles = new[] { ArtifactRole.Core } });
            var manifestReader = new ManifestReader(new Manifest { Version = "1.0", Repository = "welfare", ArtifactoryUri = _prefix, Builds = new[] { build } });
            var repository = new Mock<IArtifactRepository>();
            repository.Setup(r => r.SetDownloadUriAsync(It.IsAny<IArtifact>()))
                .Callback<IArtifact>(a => a.SetDownloadUri(new Uri(_prefix + a.Id)))
                .Returns(Task.CompletedTask);
            var context = new InstallContext { Reinstall = true }.WithTargetDir(_folder).WithManifest(manifestReader);
            return new ArtifactsDownloader(context, repository.Object, null, context.TargetDirectory, "Downloading");
        }

        private string DownloadedPath(string artifactId) => Path.Combine(_folder, "WE.Platform.Test", "1.0.0", artifactId);

        [TestMethod]
        public void AnArtifactThatCannotBeDownloadedFailsTheDownload()
        {
            _files["First.zip"] = Encoding.ASCII.GetBytes("first");

            var exception = Assert.ThrowsExactly<WebException>(() => Downloader("First.zip", "Missing.zip").DownloadArtifactsFromManifest());

            StringAssert.Contains(exception.Message, "404");
            Assert.AreEqual("first", File.ReadAllText(DownloadedPath("First.zip")));
            Assert.IsFalse(File.Exists(DownloadedPath("Missing.zip")));
        }
    }
}
