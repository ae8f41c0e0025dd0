/*
 * Starts a minimal HTTP server on a loopback port for each test and points an ArtifactsDownloader
 * at it. The server serves bytes from _files by request path. A manifest with one build and a
 * mocked repository set each artifact's download URI to the server prefix plus the artifact id.
 * Downloads land under the temp folder as build id, version, then artifact id. The tests expect a
 * 404 to fail with a WebException while artifacts fetched before it stay. They also expect a full
 * response to replace an existing file, and a truncated chunked response to throw and leave no
 * file at all.
 */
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
        private TcpListener _listener;
        /// <summary>
        /// Base URL of the server, carrying the port the OS assigned to the listener.
        /// </summary>
        private string _prefix;
        /// <summary>
        /// A fresh temp folder per test, deleted with everything in it on cleanup.
        /// </summary>
        private string _folder;

        /// <summary>What the source serves: an artifact's bytes by its id; any other id is 404. While _broken, it sends half (chunked) and drops the connection.</summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte[]> _files = new System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>();
        /// <summary>
        /// Written by the test thread and read on the server thread.
        /// </summary>
        private volatile bool _broken;

        [TestInitialize]
        public void StartSource()
        {
            // "N" formats the GUID as 32 hex digits without dashes, so runs never share a folder.
            _folder = Path.Combine(Path.GetTempPath(), "ad-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // Port 0 lets the OS pick a free port, which is read back on the next lines.
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            _prefix = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";
            // A background thread, so a server still blocked in accept cannot keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        [TestCleanup]
        public void StopSource()
        {
            // Stopping the listener makes the blocked AcceptTcpClient throw, which ends Serve.
            _listener.Stop();
            Directory.Delete(_folder, true);
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // The only way out of the loop is the listener being stopped.
                    return;
                }

                using (client)
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    // The request line "GET /First.zip HTTP/1.1" splits into three tokens; the
                    // second, with its leading slash trimmed, gives "First.zip".
                    var name = reader.ReadLine().Split(' ')[1].TrimStart('/');
                    // Skips the headers up to the blank line that ends them; a null at end of
                    // stream also stops the loop.
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }

                    byte[] head;
                    // On a miss, TryGetValue sets bytes to null, which selects the 404 branch with
                    // empty content.
                    var content = _files.TryGetValue(name, out var bytes) ? bytes : new byte[0];
                    if (bytes == null)
                    {
                        head = Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    }
                    else if (_broken)
                    {
                        // Sends only half the artifact as one chunk, with its size in hex. For
                        // 100000 bytes that is 50000 bytes under the size line "c350". No
                        // terminating zero-size chunk follows, so the client sees the connection
                        // close mid-body.
                        content = new byte[bytes.Length / 2];
                        head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\nConnection: close\r\n\r\n" + content.Length.ToString("x") + "\r\n");
                    }
                    else
                    {
                        head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                    }

                    // Every response says Connection: close, and disposing the client closes it
                    // after the body.
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
        }

        private ArtifactsDownloader Downloader(params string[] artifactIds)
        {
            // The build id and version become the two subfolders that DownloadedPath expects.
            var build = new Build { Id = "WE.Platform.Test", Version = "1.0.0" };
            build.Artifacts = Array.ConvertAll(artifactIds, id => new BuildArtifact { Id = id, Type = ArtifactType.Web, Roles = new[] { ArtifactRole.Core } });
            var manifestReader = new ManifestReader(new Manifest { Version = "1.0", Repository = "welfare", ArtifactoryUri = _prefix, Builds = new[] { build } });
            var repository = new Mock<IArtifactRepository>();
            // The URI set here is prefix plus id, which is exactly what Serve reverses when it
            // parses the request path.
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

            // Missing.zip is not in _files, so the server answers 404. ThrowsExactly rejects any
            // type derived from WebException.
            var exception = Assert.ThrowsExactly<WebException>(() => Downloader("First.zip", "Missing.zip").DownloadArtifactsFromManifest());

            StringAssert.Contains(exception.Message, "404");
            // First.zip precedes the failing artifact in the manifest, and its completed download
            // survives the failure.
            Assert.AreEqual("first", File.ReadAllText(DownloadedPath("First.zip")));
            Assert.IsFalse(File.Exists(DownloadedPath("Missing.zip")));
        }

        [TestMethod]
        public void ADownloadReplacesTheWholeFileAndLeavesNoPartOfOneThatBreaksOff()
        {
            _files["Web.zip"] = Encoding.ASCII.GetBytes("new");
            Directory.CreateDirectory(Path.GetDirectoryName(DownloadedPath("Web.zip")));
            // A longer file already in place. A write that did not truncate it would leave its old
            // tail after "new".
            File.WriteAllText(DownloadedPath("Web.zip"), "an older and longer file");

            Downloader("Web.zip").DownloadArtifactsFromManifest();
            Assert.AreEqual("new", File.ReadAllText(DownloadedPath("Web.zip")));

            // 100000 zero bytes, of which the broken server sends 50000.
            _files["Web.zip"] = new byte[100000];
            _broken = true;
            // Assert.Throws also accepts exceptions derived from Exception, so any failure type
            // passes.
            Assert.Throws<Exception>(() => Downloader("Web.zip").DownloadArtifactsFromManifest());
            // The earlier complete "new" file is gone as well as the partial one.
            Assert.IsFalse(File.Exists(DownloadedPath("Web.zip")));
        }
    }
}
