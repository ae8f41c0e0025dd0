/*
 * File and directory work over IDirectory and IFile, plus downloads through WebClient. Each write
 * (download, copy, write text) first derives the parent directory with GetDirectoryName and
 * creates it through CreateDirectory, which does nothing for null, empty or existing paths.
 */
using System;
using System.Net;
using System.Text;
using PRIVITIA.Welfare.Common.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    /// <summary>
    /// Deletes and creates only what is (not) there; a copy creates the target's directory and overwrites the target.
    /// </summary>
    public class FileHelper : IFileHelper
    {
        private readonly IDirectory _directory;
        private readonly IFile _file;

        /// <summary>
        /// Without arguments the helper uses the real file system implementations; other
        /// implementations can be passed in instead.
        /// </summary>
        public FileHelper(IDirectory directory = null, IFile file = null)
        {
            _directory = directory ?? new DirectoryImpl();
            _file = file ?? new FileImpl();
        }

        public string GetContent(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }

        public void DownloadFile(string url, string path)
        {
            // The parent directory is created first, because WebClient.DownloadFile does not
            // create directories.
            CreateDirectory(GetDirectoryName(path));
            using (var client = new WebClient())
            {
                client.DownloadFile(url, path);
            }
        }

        public bool FileExists(string path)
        {
            return _file.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return _directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            // A null or empty path is skipped, since GetDirectoryName returns null for a path that
            // has no separator.
            if (!string.IsNullOrEmpty(path) && !_directory.Exists(path))
            {
                _directory.CreateDirectory(path);
            }
        }

        public void DeleteFile(string path)
        {
            if (_file.Exists(path))
            {
                _file.Delete(path);
            }
        }

        public void DeleteDirectory(string path)
        {
            if (_directory.Exists(path))
            {
                // The delete is recursive and removes everything beneath the directory.
                _directory.Delete(path, true);
            }
        }

        public void CopyFile(string source, string target)
        {
            if (!_file.Exists(source))
            {
                // The explicit check gives an error message that names the missing source.
                throw new Exception("Source file " + source + " does not exist");
            }
            CreateDirectory(GetDirectoryName(target));
            // true overwrites an existing target.
            _file.Copy(source, target, true);
        }

        public string ReadAllText(string path, Encoding encoding)
        {
            return _file.ReadAllText(path, encoding);
        }

        public void WriteAllText(string path, string contents, Encoding encoding)
        {
            CreateDirectory(GetDirectoryName(path));
            _file.WriteAllText(path, contents, encoding);
        }

        // Both separators count, so that Windows paths split the same way on every platform.
        private static string GetDirectoryName(string path)
        {
            var index = path.LastIndexOfAny(new[] { '\\', '/' });
            // For "C:\a\b.txt" this gives "C:\a", while "b.txt" (index -1) and "/b" (index 0) both
            // give null, so no directory is created for them.
            return index > 0 ? path.Substring(0, index) : null;
        }
    }
}
