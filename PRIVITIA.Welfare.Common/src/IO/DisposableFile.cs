/*
 * Ties a file's lifetime to this wrapper: disposing it deletes the file if the file still exists.
 * The parameterless form takes a new empty temporary file. The other form resolves a relative path
 * against a base directory and can write initial text.
 */
using System;
using System.IO;

namespace PRIVITIA.Welfare.Common.IO {
    /// <summary>
    /// 정리가능한 파일 클래스
    /// </summary>
    public class DisposableFile : IDisposable {
        public String Path { get; private set; }
        public DisposableFile() : this(null, System.IO.Path.GetTempFileName()) { }
        public DisposableFile(string baseDir, string path, string value = null) {
            // A rooted path ignores baseDir, while a relative one is joined to it, so baseDir must
            // be non-null in that case.
            this.Path = System.IO.Path.IsPathRooted(path) ? path : System.IO.Path.Combine(baseDir, path);
            if (value != null) System.IO.File.WriteAllText(this.Path, value);
        }
        public string GetContent() {
            return System.IO.File.ReadAllText(this.Path);
        }
        public byte[] GetBinaryContent() {
            return System.IO.File.ReadAllBytes(this.Path);
        }
        public void SetContent(string value) {
            System.IO.File.WriteAllText(this.Path, value);
        }
        public void SetContent(byte[] value) {
            System.IO.File.WriteAllBytes(this.Path, value);
        }
        public void Dispose() {
            if (this.Path != null && System.IO.File.Exists(this.Path)) {
                System.IO.File.Delete(this.Path);
                this.Path = null;
            }
        }
    }
}
