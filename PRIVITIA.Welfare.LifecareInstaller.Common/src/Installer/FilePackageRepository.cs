/*
 * Serves package content from a local directory. Each method builds a path under the base
 * directory and opens it for reading with shared read access, returning a stream that the caller
 * must dispose.
 */
using System;
using System.IO;
using PRIVITIA.Welfare.Common.Extensions;
using WE.Deploy.DAL;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class FilePackageRepository : IPackageRepository
    {
        private readonly string _basePath;

        public FilePackageRepository(string basePath)
        {
            _basePath = basePath;
        }

        public Stream GetPackageStream(string package, string build = null)
        {
            string filePath = Path.Combine(_basePath, package);
            // new Uri throws UriFormatException for a relative path, so the base directory must be
            // absolute.
            return new Uri(filePath).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public Stream GetFileStream(string package, string build, string sourcePath, string file)
        {
            // Only the last segment of file is kept, so bin\App.dll resolves to App.dll, placed
            // under sourcePath when one is given and directly under the base directory otherwise.
            var fileName = Path.GetFileName(file) ?? file;

            var filePath = string.IsNullOrWhiteSpace(sourcePath)
                ? Path.Combine(_basePath, fileName)
                : Path.Combine(_basePath, sourcePath, fileName);

            return new Uri(filePath).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public Stream GetInstallationConfig(string package, string build, string sourcePath, string file)
        {
            var fileName = Path.GetFileName(file) ?? file;

            // Here the file name is treated as a folder holding installation.config; for example,
            // sourcePath pkgs and file App give basePath\pkgs\App\installation.config.
            var filePath = string.IsNullOrWhiteSpace(sourcePath)
                ? Path.Combine(_basePath, fileName, "installation.config")
                : Path.Combine(_basePath, sourcePath, fileName, "installation.config");

            return new Uri(filePath).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
