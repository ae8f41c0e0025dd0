/*
 * Builds manifest readers from a manifest.json written into a per-test folder and checks what
 * ManifestRepository.Load returns. The tests cover artifact order and fields, business-unit
 * filtering, and an empty reader when the file is absent. They also cover an offline artifact
 * repository that finds package files in folders laid out by artifact id and version.
 * ManifestBuilder is checked separately for an artifact added twice.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using WE.Deploy.DAL;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;

namespace WE.Deploy.Tests
{
    [TestClass]
    public class ManifestReaderTest
    {
        /// <summary>
        /// Two builds with three artifacts. WE.Core.zip carries an unknown role name and empty unit
        /// and country lists, and WE.Db.zip is for FTB and not for on-premises install. The
        /// top-level version is the one the offline check compares.
        /// </summary>
        private const string ManifestJson = @"{
  ""repo"": ""we-release"", ""artifactory"": ""https://artifactory.example/artifactory"", ""public"": false, ""version"": ""2024.2"",
  ""builds"": [
    { ""id"": ""web"", ""version"": ""2024.2.7"", ""artifacts"": [
      { ""id"": ""WE.Public.zip"", ""type"": ""Web"", ""installCloud"": true, ""installOnPrem"": true,
        ""roles"": [""Public""], ""excludeRoles"": [], ""businessUnits"": [""KIR""], ""countries"": [""SE""] },
      { ""id"": ""WE.Core.zip"", ""type"": ""Web"", ""installCloud"": true, ""installOnPrem"": true, ""movable"": true,
        ""roles"": [""Core"", ""NoSuchRole""], ""excludeRoles"": [], ""businessUnits"": [], ""countries"": [] } ] },
    { ""id"": ""db"", ""version"": ""2024.2.3"", ""artifacts"": [
      { ""id"": ""WE.Db.zip"", ""type"": ""Database"", ""installCloud"": true, ""installOnPrem"": false,
        ""roles"": [""Core""], ""excludeRoles"": [], ""businessUnits"": [""FTB""], ""countries"": [] } ] }
  ] }";

        private string _folder;

        [TestInitialize]
        public void Init()
        {
            _folder = Path.Combine(Path.GetTempPath(), "we-deploy-manifest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "manifest.json"), ManifestJson);
        }

        [TestCleanup]
        public void Cleanup()
        {
            Directory.Delete(_folder, true);
        }

        [TestMethod]
        public void ReadsManifestFile()
        {
            var reader = new ManifestRepository().Load(_folder);

            Assert.AreEqual("2024.2", reader.GetManifest().Version);
            var artifacts = reader.GetArtifacts().ToList();
            // This order differs from the file's, where WE.Public.zip comes first.
            CollectionAssert.AreEqual(new[] { "WE.Core.zip", "WE.Db.zip", "WE.Public.zip" }, artifacts.Select(a => a.Id).ToList(), "core and private roles first");
            var core = artifacts[0];
            // The name is the id without ".zip", and the version and build id come from the
            // enclosing build, not the artifact.
            Assert.AreEqual("WE.Core", core.Name);
            Assert.AreEqual("2024.2.7", core.GetVersion());
            Assert.AreEqual("web", core.GetBuildId());
            Assert.IsTrue(core.Movable);
            CollectionAssert.AreEqual(new[] { ArtifactRole.Core, ArtifactRole.Unknown }, core.Roles, "unknown names read as Unknown");
            // Index 1 is WE.Db.zip, whose installOnPrem is false.
            Assert.IsFalse(artifacts[1].InstallOnPremises);
        }

        [TestMethod]
        public void BuilderKeepsTheNewerOfAnArtifactAddedTwice()
        {
            // The same build and artifact id are added twice. One artifact remains, carrying the
            // second call's hashes and Created value.
            var builder = new ManifestBuilder()
                .AddArtifact("web", "2024.2.7", "WE.Core.zip", "sha1-old", "sha256-old", new DateTime(2024, 1, 1))
                .AddArtifact("web", "2024.2.8", "WE.Core.zip", "sha1-new", "sha256-new", new DateTime(2024, 2, 1));

            var artifact = builder.GetArtifacts("web").Single();
            Assert.AreEqual("sha1-new", artifact.Sha1);
            Assert.AreEqual("sha256-new", artifact.Sha256);
            Assert.AreEqual(new DateTime(2024, 2, 1), artifact.Created);
        }

        [TestMethod]
        public void SelectsBuildsForBusinessUnits()
        {
            var reader = new ManifestRepository().Load(_folder);

            var builds = reader.GetBuildsForBusinessUnits(new[] { BusinessUnit.FTB }).Select(b => b.Id).ToList();

            CollectionAssert.AreEqual(new[] { "web", "db" }, builds, "web has an artifact for all units, db one for FTB");
            // With no units requested, db is left out, since its only artifact lists FTB.
            Assert.AreEqual(0, reader.GetBuildsForBusinessUnits(new BusinessUnit[0]).Count(b => b.Id == "db"));
        }

        [TestMethod]
        public void MissingManifestGivesEmptyReader()
        {
            // Load on a folder without manifest.json does not throw; it returns a reader with no
            // artifacts.
            var reader = new ManifestRepository().Load(Path.Combine(_folder, "none"));

            Assert.AreEqual(0, reader.GetArtifacts().Count());
        }

        [TestMethod]
        public void OfflinePackageMustHaveTheManifestVersion()
        {
            var reader = new ManifestRepository().Load(_folder);
            // The offline layout is folder, artifact id, build version, then the file named after
            // the artifact id: here WE.Db.zip/2024.2.3/WE.Db.zip.
            var artifactFolder = Path.Combine(_folder, "WE.Db.zip", "2024.2.3");
            Directory.CreateDirectory(artifactFolder);
            File.WriteAllText(Path.Combine(artifactFolder, "WE.Db.zip"), "zip");

            var repository = reader.GetArtifactRepository(_folder, new string[0]);
            var db = reader.GetArtifacts().Single(a => a.Id == "WE.Db.zip");
            // Wait blocks until SetDownloadUriAsync finishes, so the URI is set before
            // TryGetDownloadUri reads it.
            repository.SetDownloadUriAsync(db).Wait();

            Assert.IsTrue(db.TryGetDownloadUri(out var uri));
            Assert.AreEqual(Path.Combine(artifactFolder, "WE.Db.zip"), uri.LocalPath);

            // The quotes make the replacement hit only the top-level "2024.2", leaving 2024.2.7
            // and 2024.2.3 unchanged.
            File.WriteAllText(Path.Combine(_folder, "manifest.json"), ManifestJson.Replace("\"2024.2\"", "\"2025.1\""));
            // The reader still holds 2024.2 from its load, while the folder's manifest now says
            // 2025.1, and creating the repository is expected to throw on that difference.
            Assert.ThrowsExactly<Exception>(() => reader.GetArtifactRepository(_folder, new string[0]));
        }
    }
}
