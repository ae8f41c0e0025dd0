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
            this.Path = System.IO.Path.IsPathRooted(path) ? path : System.IO.Path.Combine(baseDir, path);
            if (value != null) File.WriteAllText(this.Path, value);
        }
        public string GetContent() {
            return File.ReadAllText(this.Path);
        }
        public byte[] GetBinaryContent() {
            return File.ReadAllBytes(this.Path);
        }
        public void SetContent(string value) {
            File.WriteAllText(this.Path, value);
        }
        public void SetContent(byte[] value) {
            File.WriteAllBytes(this.Path, value);
        }
        public void Dispose() {
            if (this.Path != null && File.Exists(this.Path)) {
                File.Delete(this.Path);
                this.Path = null;
            }
        }
    }
}
