/*
 * Fetches package and build lists from a package database web service, downloads packages into the
 * downloads directory and copies them into the applications directory. Remote reads go through
 * IFileHelper.GetContent and return JSON arrays of names. A downloaded build is stored as
 * "<package>.xml", holding the build XML, next to the files listed under
 * /Package/Applications/Application. Download and copy both place each listed file through
 * GetPackageBuildFilePath, so it lands at the same relative spot under either directory and cannot
 * leave it. DownloadPackage chooses its source by the shape of the package id.
 */
using System.Xml;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Build = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.Build;
using BuildFile = PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models.BuildFile;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public class PackageGateway : IPackageGateway
    {
        private readonly IFileHelper _fileHelper;
        private readonly Uri _packageDatabaseUrl;
        private readonly InstallationDirectories _installationDirectories;
        private readonly IInstallationParameters _installationParameters;
        private readonly IGatewayFactory _gatewayFactory;

        public PackageGateway(Uri packageDatabaseUrl, InstallationDirectories installationDirectories, IFileHelper fileHelper = null, IConfigurationManager configurationManager = null, IInstallationParameters installationParameters = null, IGatewayFactory gatewayFactory = null)
        {
            // Collaborators that are left null get default implementations.
            _fileHelper = fileHelper ?? new FileHelper();
            _installationDirectories = installationDirectories;
            _installationParameters = installationParameters ?? new InstallationParametersMeta(null, null, null);
            _packageDatabaseUrl = packageDatabaseUrl;
            _gatewayFactory = gatewayFactory ?? new GatewayFactory();
        }

        public IEnumerable<PackageInformation> GetPackageInformations()
        {
            // The service returns a JSON array of names, and each becomes a PackageInformation
            // with only Name set.
            var url = $"{_packageDatabaseUrl}/GetPackageInfos/";
            var json = _fileHelper.GetContent(url);
            return DeserializePackageInformations(json);
        }

        public IEnumerable<PackageInformation> GetDownloadedPackageInformations()
        {
            var result = new List<PackageInformation>();
            // A missing directory gives an empty list. Downloaded builds are found by their
            // "<name>.xml" files, while current packages are found by ".zip" files in the
            // applications directory.
            if (_fileHelper.DirectoryExists(_installationDirectories.IisDownloadsDirectory))
            {
                var files = Directory.EnumerateFiles(_installationDirectories.IisDownloadsDirectory, "*.xml");
                result.AddRange(files.Select(file => new PackageInformation { Name = Path.GetFileNameWithoutExtension(file) }));
            }
            return result;
        }

        public IEnumerable<PackageInformation> GetCurrentPackageInformations()
        {
            var result = new List<PackageInformation>();
            if (_fileHelper.DirectoryExists(_installationDirectories.IisApplicationsDirectory))
            {
                var files = Directory.EnumerateFiles(_installationDirectories.IisApplicationsDirectory, "*.zip");
                result.AddRange(files.Select(file => new PackageInformation { Name = Path.GetFileNameWithoutExtension(file) }));
            }
            return result;
        }

        public IEnumerable<Build> GetPackageBuilds(string name)
        {
            // Requests the builds of the named package with fixed paging segments in the URL. Each
            // build name returned is paired with this package name.
            var url = $"{_packageDatabaseUrl}/GetPackageBuilds/{name}/0/50";
            var json = _fileHelper.GetContent(url);
            return DeserializePackageBuilds(name, json);
        }

        public void DownloadPackage(Package package)
        {
            var path = package.Name;
            // Try local file
            var isQualifiedPath = Regex.IsMatch(package.Name, @"^[a-zA-Z]:\.*");
            
            if (isQualifiedPath)
            {
                var fullPath = Path.Combine(_installationDirectories.IisDownloadsDirectory, package.Name);
                if (!File.Exists(fullPath))
                {
                    throw new FileNotFoundException("File not found", fullPath);
                }
            }
            else if (StartsWithValidArtifactoryBuildRepository(path))
            {
                // The id must split into exactly four parts. For example,
                // "welfare-dev/app/1.2.0/app.zip" gives repository "welfare-dev", build "app",
                // version "1.2.0" and artifact "app.zip", which is saved as "app.zip" in the
                // downloads directory.
                if (path.Split('/').Length != 4)
                {
                    throw new Exception($"Failed to parse package id {path}(Format: repo/build/version/artifact)");
                }

                var repository = path.Split('/')[0];
                var build = path.Split('/')[1];
                var version = path.Split('/')[2];
                var artifact = path.Split('/')[3];

                var artifactRepository = _gatewayFactory.CreateArtifactRepository(_installationParameters, repository);
                // Blocks on the async call. GetAwaiter().GetResult() rethrows the task's own
                // exception rather than an AggregateException, and a null uri leads to the
                // exception below.
                var downloadUri = artifactRepository.GetDownloadUriAsync(build, version, artifact).GetAwaiter().GetResult();
                if (downloadUri != null)
                {
                    var destPath = Path.Combine(_installationDirectories.IisDownloadsDirectory, artifact);
                    _fileHelper.DownloadFile(downloadUri.AbsoluteUri, destPath);
                    return;
                }

                throw new Exception($"Failed to find download uri for package id {path}");
            }
            else
            {
                // The prefix is removed so that the rest is a path on the repository service.
                // Replace removes every occurrence of the prefix, not only the leading one.
                if (path.StartsWith("welfare-education-local/"))
                {
                    path = path.Replace("welfare-education-local/", string.Empty);
                }

                // The repository address is derived by swapping the service segment of the
                // database URL. For example, ".../WE.PackageDatabase.PublicServices" plus
                // "pkg/1.0/pkg.zip" becomes ".../WE.PackageRepository.Services/pkg/1.0/pkg.zip".
                var adress = _packageDatabaseUrl.AbsoluteUri.Replace("WE.PackageDatabase.PublicServices", "WE.PackageRepository.Services") + "/" + path;
                // Takes the text after the last '/'. When there is no slash, LastIndexOf gives -1,
                // so the whole path is used.
                var packageFileName = path.Substring(path.LastIndexOf('/') + 1);
                var filePath = Path.Combine(_installationDirectories.IisDownloadsDirectory, packageFileName);
                _fileHelper.DownloadFile(adress, filePath);
            }
        }

        private bool StartsWithValidArtifactoryBuildRepository(string packageName)
        {
            return packageName.StartsWith("welfare-dev")
                   || packageName.StartsWith("welfare-test")
                   || packageName.StartsWith("welfare-staging")
                   || packageName.StartsWith("welfare-prod")
                   || packageName.StartsWith("edu-dev")
                   || packageName.StartsWith("edu-test")
                   || packageName.StartsWith("edu-staging")
                   || packageName.StartsWith("edu-prod");
        }

        /// <summary>
        /// Writes the build XML first and then downloads each file it lists.
        /// GetDownloadedPackageBuild looks for that XML, so on any failure the XML is deleted and
        /// the exception rethrown, while files already downloaded stay in place.
        /// </summary>
        public void DownloadPackageBuild(Build build)
        {
            var url = $"{_packageDatabaseUrl}/GetPackageBuildInfo/{build.PackageName}/{build.BuildName}";
            var filePath = Path.Combine(_installationDirectories.IisDownloadsDirectory, build.PackageName + ".xml");
            try
            {
                var buildXml = DeserializePackageBuildInformation(_fileHelper.GetContent(url)).ToXmlString();
                _fileHelper.WriteAllText(filePath, buildXml, Encoding.UTF8);
                var files = GetFilesFromXml(buildXml);
                foreach (var file in files)
                {
                    // The file name is URL-encoded as a query value so that spaces and reserved
                    // characters survive in the request.
                    url = $"{_packageDatabaseUrl}/GetPackageBuildStream/{build.PackageName}/{build.BuildName}?File={HttpUtility.UrlEncode(file.File)}";
                    var destinationFile = GetPackageBuildFilePath(_installationDirectories.IisDownloadsDirectory, file);
                    _fileHelper.DownloadFile(url, destinationFile);
                }
            }
            catch (Exception)
            {
                _fileHelper.DeleteFile(filePath);
                throw;
            }
        }

        /// <summary>
        /// Returns null when "&lt;name&gt;.xml" is absent. GetBuildFromXmlFile throws when the file
        /// has no BuildNumber.
        /// </summary>
        public Build GetDownloadedPackageBuild(string name)
        {
            var path = Path.Combine(_installationDirectories.IisDownloadsDirectory, name + ".xml");
            if (_fileHelper.FileExists(path))
            {
                return GetBuildFromXmlFile(path);
            }
            return null;
        }

        /// <summary>
        /// Copies the XML first, then every file it lists, reading the list from the copy in the
        /// downloads directory.
        /// </summary>
        public void CopyDownloadedPackageBuild(string name)
        {
            var fileName = name + ".xml";
            var source = Path.Combine(_installationDirectories.IisDownloadsDirectory, fileName);
            var destination = Path.Combine(_installationDirectories.IisApplicationsDirectory, fileName);

            _fileHelper.CopyFile(source, destination);

            var files = GetFilesFromXml(_fileHelper.ReadAllText(source, Encoding.UTF8));
            foreach (var file in files)
            {
                var sourcePath = GetPackageBuildFilePath(_installationDirectories.IisDownloadsDirectory, file);
                var destinationPath = GetPackageBuildFilePath(_installationDirectories.IisApplicationsDirectory, file);
                _fileHelper.CopyFile(sourcePath, destinationPath);
            }
        }

        /// <summary>
        /// Accepts any source path and copies the file into the applications directory under its
        /// own file name.
        /// </summary>
        public void CopyDownloadedZipPackage(string sourcePath)
        {
            var sourceFileName = Path.GetFileName(sourcePath);
            var destination = Path.Combine(_installationDirectories.IisApplicationsDirectory, sourceFileName);
            _fileHelper.CopyFile(sourcePath, destination);
        }

        /// <summary>
        /// Only the last segment of File is used, placed under the optional SourcePath subfolder.
        /// For example, root "D:\dl", Source "web" and File "bin/app.zip" give "D:\dl\web\app.zip".
        /// </summary>
        private static string GetPackageBuildFilePath(string root, BuildFile buildFile)
        {
            var filename = Path.GetFileName(buildFile.File) ?? buildFile.File;
            string path;
            if (!string.IsNullOrWhiteSpace(buildFile.Source))
            {
                path = Path.Combine(root, buildFile.Source, filename);
            }
            else
            {
                path = Path.Combine(root, filename);
            }
            EnsureWithinDirectory(root, path);
            return path;
        }

        /// <summary>
        /// Both paths are made absolute, and the root gets exactly one trailing separator so that
        /// "D:\dl2\x" does not pass for root "D:\dl". An empty root means the current directory,
        /// and case is ignored. A Source of "..\other" throws here.
        /// </summary>
        private static void EnsureWithinDirectory(string root, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException($"Package file path {path} is outside of {root}.");
            }
        }

        static private IEnumerable<PackageInformation> DeserializePackageInformations(string json)
        {
            return JsonConvert.DeserializeObject<List<string>>(json).Select(package => new PackageInformation { Name = package });
        }

        static private IEnumerable<Build> DeserializePackageBuilds(string name, string json)
        {
            return JsonConvert.DeserializeObject<List<string>>(json).Select(build => new Build { PackageName = name, BuildName = build });
        }

        /// <summary>
        /// The build info JSON wraps the package XML in its RawXml property, and only that property
        /// is kept.
        /// </summary>
        static private string DeserializePackageBuildInformation(string json)
        {
            return JsonConvert.DeserializeObject<PackageBuildInformation>(json).RawXml;
        }

        private Build GetBuildFromXmlFile(string path)
        {
            var build = new Build();
            var content = _fileHelper.ReadAllText(path, Encoding.UTF8);
            var document = new XmlDocument();
            document.LoadXml(content);
            // The package name comes from the file name, and the build name from the
            // /Package/BuildNumber element.
            build.PackageName = Path.GetFileNameWithoutExtension(path);
            var buildNumber = GetXmlValue(document, "/Package/BuildNumber");
            if (!string.IsNullOrWhiteSpace(buildNumber))
            {
                build.BuildName = buildNumber;
            }
            else
            {
                throw new Exception("No build number in package xml");
            }

            return build;
        }

        /// <summary>
        /// A document without Application nodes gives an empty list. A missing File child gives a
        /// null File, and a missing SourcePath gives an empty Source.
        /// </summary>
        static private IEnumerable<BuildFile> GetFilesFromXml(string xml)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);
            var result = new List<BuildFile>();
            var nodes = xmlDocument.SelectNodes("/Package/Applications/Application");
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    var buildFile = new BuildFile { File = GetXmlValue(node, "File"), Source = GetXmlValue(node, "SourcePath") ?? string.Empty };
                    result.Add(buildFile);
                }
            }
            return result;
        }

        /// <summary>
        /// The xPath is evaluated relative to the node, but a path starting with "/" searches from
        /// the document root. A missing node returns defaultValue, which is null unless given.
        /// </summary>
        static private string GetXmlValue(XmlNode document, string xPath, string defaultValue = null)
        {
            var node = document.SelectSingleNode(xPath);
            if (node != null)
            {
                return node.InnerText;
            }
            return defaultValue;
        }

        /// <summary>
        /// Shape of the build info JSON; only RawXml is read.
        /// </summary>
        internal class PackageBuildInformation
        {
            public string RawXml { get; set; }
        }
    }
}
