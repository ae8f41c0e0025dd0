/*
 * Creates a uniquely named directory under a temp folder when constructed, and deletes it with all
 * its contents on Dispose, so a using block sets how long it lives. The instance converts
 * implicitly to the directory's full path, so it can be passed wherever a string path is expected.
 */
using System;
using System.IO;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class TemporaryStorage : IDisposable
    {
        private readonly IDirectoryEx _directoryEx;
        private readonly DirectoryInfo _directoryInfo;

        public string Path
        {
            get { return _directoryInfo.FullName; }
        }


        public TemporaryStorage(string prefix, string tempPath, IOs os, IDirectoryEx directoryEx)
        {
            _directoryEx = directoryEx;
            // A null prefix falls back to the fixed default name.
            prefix = prefix ?? "TemporaryStorage";

            var guid = Guid.NewGuid();

            // Format "N" gives 32 hex digits with no dashes, so a null prefix yields
            // "TemporaryStorage_" followed by those 32 digits.
            var directoryName = string.Format("{0}_{1}", prefix, guid.ToString("N"));

            var path = System.IO.Path.Combine(tempPath ?? System.IO.Path.GetTempPath(), directoryName);
            _directoryInfo = os.Directory.CreateDirectory(path);
        }

        public TemporaryStorage(string prefix, string tempPath = null)
            : this(prefix, tempPath, new Os(), new DirectoryExImpl())
        {
        }

        public TemporaryStorage()
            : this(null, null, new Os(), new DirectoryExImpl())
        {
        }

        public void Dispose()
        {
            _directoryEx.DeleteRecursive(_directoryInfo.FullName);
        }

        public static implicit operator string(TemporaryStorage s)
        {
            return s.Path;
        }
    }
}
