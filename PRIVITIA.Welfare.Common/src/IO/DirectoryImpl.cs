/*
 * Implementation of IDirectory that calls System.IO.Directory.
 */
using System.IO;

namespace PRIVITIA.Welfare.Common.IO
{
    /// <summary>
    /// Each member passes its arguments unchanged to the System.IO.Directory method of the same
    /// name and returns its result, so callers see Directory's exceptions as they are.
    /// </summary>
    public class DirectoryImpl : IDirectory
    {
        /// <summary>
        /// Without the recursive flag Directory.Delete throws IOException on a directory that is
        /// not empty.
        /// </summary>
        public void Delete(string path) { Directory.Delete(path); }
        public void Delete(string path, bool recursive) { Directory.Delete(path, recursive); }
        public void Move(string sourceDirName, string targetDirName) { Directory.Move(sourceDirName, targetDirName); }
        public string GetCurrentDirectory() { return Directory.GetCurrentDirectory(); }
        public string[] GetDirectories(string path) { return Directory.GetDirectories(path); }
        public string[] GetDirectories(string path, string searchPattern, SearchOption searchOption) { return Directory.GetDirectories(path, searchPattern, searchOption); }
        public string[] GetFiles(string path) { return Directory.GetFiles(path); }
        public string[] GetFiles(string path, string pattern) { return Directory.GetFiles(path, pattern); }
        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption) { return Directory.GetFiles(path, searchPattern, searchOption); }
        /// <summary>
        /// Creates every missing parent, does nothing for an existing directory, and returns its
        /// DirectoryInfo in both cases.
        /// </summary>
        public DirectoryInfo CreateDirectory(string path) { return Directory.CreateDirectory(path); }
        /// <summary>
        /// Returns false, and does not throw, for null, invalid or inaccessible paths.
        /// </summary>
        public bool Exists(string path) { return Directory.Exists(path); }
    }
}
