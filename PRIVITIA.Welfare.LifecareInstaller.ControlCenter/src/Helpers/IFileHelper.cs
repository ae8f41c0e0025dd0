using System.Text;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter
{
    /// <summary>
    /// File and web operations of the package gateway, so that they can be replaced in tests.
    /// </summary>
    public interface IFileHelper
    {
        string GetContent(string url);
        void DownloadFile(string url, string path);
        bool FileExists(string path);
        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        void DeleteFile(string path);
        void DeleteDirectory(string path);
        void CopyFile(string source, string target);
        string ReadAllText(string path, Encoding encoding);
        void WriteAllText(string path, string contents, Encoding encoding);
    }
}
