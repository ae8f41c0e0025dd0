using System.Collections.Generic;
using System.Text.RegularExpressions;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    /// <summary>
    /// Called when a file cannot be overwritten while unzipping; the path is the locked file.
    /// </summary>
    public delegate bool OnFileLockedDelegate(string path);

    public interface IUnzipAction
    {
        string Path { get; }
        string ReadTextFile(string pathInZip);
        UnzipResult Unzip(string outputPath, Regex match = null, bool ignorePattern = false);
        List<string> GetFilePaths();
    }
}
