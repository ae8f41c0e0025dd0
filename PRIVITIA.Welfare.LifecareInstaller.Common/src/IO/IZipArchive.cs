using System;
using System.Collections.Generic;
using System.IO;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.IO
{
    /// <summary>
    /// Specifies the action that is to be taken on the underlying data source when creating a ZipArchive.
    /// </summary>
    public enum ZipArchiveMode
    {
        /// <summary>
        /// Only reading the archive is permitted. If any attempts are made to write to the archive, an exception will be thrown.
        /// </summary>
        Read = 0,
        /// <summary>
        /// In addition to performing the operation specified by Read mode, creating new entries in the archive is also permitted. No entries that currently exist in the underlying data source can be overwritten or accessed in Create mode.
        /// </summary>
        Create = 1,
        /// <summary>
        /// Both reading from and writing to entries in the archive is permitted. It is not guaranteed that all entries will be accessible in update mode.
        /// </summary>
        Update = 2,
    }
    public interface IZipArchive : IDisposable
    {
        IEnumerable<IZipEntry> Entries { get; }
        bool Add(string source, string name, DateTime lastModified, string comment);
        bool Add(Stream source, string name, DateTime lastModified, string comment);
        bool Extract(IZipEntry entry, string destination);
        bool Extract(IZipEntry entry, Stream destination);

    }
}
