/*
 * Puts file operations behind an interface shaped like System.IO.File's static methods, so file
 * access can be replaced. Open, OpenRead and OpenWrite return a Stream rather than a FileStream,
 * while Create still returns a FileStream.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PRIVITIA.Welfare.Common.IO
{
    public interface IFile
    {
        StreamWriter AppendText(string path);
        void Copy(string sourceFileName, string destFileName);
        void Copy(string sourceFileName, string destFileName, bool overwrite);
        FileStream Create(string path);        
        bool Exists(string file);
        void Delete(string path);
        Stream Open(string path, FileMode mode, FileAccess access);
        Stream Open(string path, FileMode mode);
        Stream OpenRead(string path);
        Stream OpenWrite(string path);
        string ReadAllText(string path);
        string ReadAllText(string path, Encoding encoding);
        string[] ReadAllLines(string path);
        string[] ReadAllLines(string path, Encoding encoding);
        /// <summary>
        /// The second parameter takes any FileAttributes value despite its name, such as
        /// FileAttributes.ReadOnly.
        /// </summary>
        void SetAttributes(string destinationFilePath, FileAttributes normal);
        FileAttributes GetAttributes(string path);
        void WriteAllLines(string path, IEnumerable<string> contents);
        void WriteAllLines(string path, IEnumerable<string> contents, Encoding encoding);
        void WriteAllText(string path, string contents);
        void WriteAllText(string path, string contents, Encoding encoding);
    }
}
