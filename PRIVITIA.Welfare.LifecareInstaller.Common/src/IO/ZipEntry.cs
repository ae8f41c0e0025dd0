/*
 * Wraps a System.IO.Compression archive entry as an IZipEntry, passing name, size and UTC write
 * time through and always giving an empty comment.
 */
using System;
using System.IO.Compression;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.IO;

public class ZipEntry : IZipEntry
{
    private readonly ZipArchiveEntry _entry;

    public ZipEntry(ZipArchiveEntry entry)
    {
        _entry = entry;
    }

    public string Name => _entry.FullName;

    public string Comment => "";

    public DateTime LastModified => _entry.LastWriteTime.UtcDateTime;

    public long Length => _entry.Length;

    /// <summary>
    /// ZipArchiveEntry.Name is the part after the last slash, so a full name such as "docs/" counts
    /// as a directory.
    /// </summary>
    public bool IsDirectory => string.IsNullOrWhiteSpace(_entry.Name);
}
