/*
 * Stores a deployment manifest as a JSON file with a fixed name in a directory and reads it back
 * into a ManifestReader. Loading from a directory gives a reader over an empty Manifest when the
 * file is absent; the stream overload can override the stored ArtifactoryUri. Copy duplicates the
 * file between directories, creating the target directory when needed.
 */
using Newtonsoft.Json;
using System.IO;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;

namespace WE.Deploy.DAL
{
    public class ManifestRepository : IManifestReaderRepository, IManifestBuilderRepository
    {
        private const string ManifestFileName = "manifest.json";

        public string Save(string directoryPath, Manifest manifest)
        {
            // GetFullPath resolves a relative directory against the current working directory, so
            // the returned path is absolute; WriteAllText overwrites any existing file.
            var filePath = Path.GetFullPath(Path.Combine(directoryPath, ManifestFileName));
            File.WriteAllText(filePath, JsonConvert.SerializeObject(manifest));
            return filePath;
        }

        public ManifestReader Load(string directoryPath)
        {
            var filePath = Path.GetFullPath(Path.Combine(directoryPath, ManifestFileName));

            if (!File.Exists(filePath))
            {
                return new ManifestReader(new Manifest());
            }

            using (var stream = File.OpenRead(filePath))
            {
                return Load(stream);
            }
        }

        public ManifestReader Load(Stream stream, string artifactoryUri = null)
        {
            using (var textReader = new StreamReader(stream))
            {
                var manifest = JsonConvert.DeserializeObject<Manifest>(textReader.ReadToEnd());

                // A null or empty argument keeps the ArtifactoryUri stored in the file.
                if (!string.IsNullOrEmpty(artifactoryUri))
                {
                    manifest.ArtifactoryUri = artifactoryUri;
                }

                return new ManifestReader(manifest);
            }
        }

        public static bool Copy(string sourceDirectory, string targetDirectory)
        {
            var sourceFilePath = Path.Combine(sourceDirectory, ManifestFileName);

            if (!File.Exists(sourceFilePath))
            {
                // The target is left untouched when the source has no manifest.
                return false;
            }

            var targetFilePath = Path.Combine(targetDirectory, ManifestFileName);
            if (File.Exists(targetFilePath))
            {
                // File.Copy without overwrite throws when the target exists, so the old file is
                // removed first.
                File.Delete(targetFilePath);
            }

            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }

            File.Copy(sourceFilePath, targetFilePath);

            return true;
        }

        /// <summary>
        /// LicenseServiceRepository uses this name to build manifest URLs.
        /// </summary>
        public string GetFileName()
        {
            return ManifestFileName;
        }
    }
}
