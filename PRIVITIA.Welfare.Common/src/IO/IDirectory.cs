/*
 * Puts directory operations behind an interface whose methods have the signatures of
 * System.IO.Directory's static methods, so another implementation can stand in for the file
 * system.
 */
using System.IO;

namespace PRIVITIA.Welfare.Common.IO
{
    public interface IDirectory
    {
        void Delete(string path);
        void Delete(string path, bool recursive);
        void Move(string sourceDirName, string targetDirName);

        string GetCurrentDirectory();

        string[] GetDirectories(string path);
        /// <summary>
        /// SearchOption.AllDirectories descends into subdirectories, while TopDirectoryOnly looks
        /// in path alone.
        /// </summary>
        string[] GetDirectories(string path, string searchPattern, SearchOption searchOption);
        string[] GetFiles(string path);
        string[] GetFiles(string path, string pattern);
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);
        DirectoryInfo CreateDirectory(string path);
        bool Exists(string path);
    }
}
