/*
 * Implementation of IFile that calls System.IO.File.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PRIVITIA.Welfare.Common.IO
{
    /// <summary>
    /// Each member forwards to the System.IO.File method of the same name with the same arguments,
    /// so File's exceptions reach callers unchanged.
    /// </summary>
    public class FileImpl : IFile
    {
        /// <summary>
        /// Creates the file when it is missing; the caller owns the returned writer and must
        /// dispose it.
        /// </summary>
        public StreamWriter AppendText(string path) { return System.IO.File.AppendText(path); }
        /// <summary>
        /// Without overwrite the copy throws IOException when the destination exists.
        /// </summary>
        public void Copy(string sourceFileName, string destFileName) { System.IO.File.Copy(sourceFileName, destFileName); }
        public void Copy(string sourceFileName, string destFileName, bool overwrite) { System.IO.File.Copy(sourceFileName, destFileName, overwrite); }
        /// <summary>
        /// An existing file is truncated to zero length; the caller must dispose the returned
        /// stream.
        /// </summary>
        public FileStream Create(string path) { return System.IO.File.Create(path); }
        /// <summary>
        /// Returns false, not an exception, for null, invalid or inaccessible paths.
        /// </summary>
        public bool Exists(string file) { return System.IO.File.Exists(file); }
        /// <summary>
        /// A missing file is not an error; only a missing directory throws.
        /// </summary>
        public void Delete(string path) { System.IO.File.Delete(path); }
        public Stream Open(string path, FileMode mode, FileAccess access) { return System.IO.File.Open(path, mode, access); }
        public Stream Open(string path, FileMode mode) { return System.IO.File.Open(path, mode); }
        public Stream OpenRead(string path) { return System.IO.File.OpenRead(path); }
        /// <summary>
        /// OpenWrite does not truncate, so writing fewer bytes than the file holds leaves the old
        /// tail in place.
        /// </summary>
        public Stream OpenWrite(string path) { return System.IO.File.OpenWrite(path); }
        /// <summary>
        /// Without an encoding, a byte order mark is detected when present and UTF-8 is assumed
        /// otherwise.
        /// </summary>
        public string ReadAllText(string path) { return System.IO.File.ReadAllText(path); }
        public string ReadAllText(string path, Encoding encoding) { return System.IO.File.ReadAllText(path, encoding); }
        public string[] ReadAllLines(string path) { return System.IO.File.ReadAllLines(path); }
        public string[] ReadAllLines(string path, Encoding encoding) { return System.IO.File.ReadAllLines(path, encoding); }
        /// <summary>
        /// Despite the parameter name, whatever attributes are given replace all of the file's
        /// attributes.
        /// </summary>
        public void SetAttributes(string destinationFilePath, FileAttributes normal) { System.IO.File.SetAttributes(destinationFilePath, normal); }
        public FileAttributes GetAttributes(string path) { return System.IO.File.GetAttributes(path); }
        public void WriteAllLines(string path, IEnumerable<string> contents) { System.IO.File.WriteAllLines(path, contents); }
        public void WriteAllLines(string path, IEnumerable<string> contents, Encoding encoding) { System.IO.File.WriteAllLines(path, contents, encoding); }
        /// <summary>
        /// Overwrites any existing file; without an encoding it writes UTF-8 with no byte order
        /// mark.
        /// </summary>
        public void WriteAllText(string path, string contents) { System.IO.File.WriteAllText(path, contents); }
        public void WriteAllText(string path, string contents, Encoding encoding) { System.IO.File.WriteAllText(path, contents, encoding); }
    }
}
