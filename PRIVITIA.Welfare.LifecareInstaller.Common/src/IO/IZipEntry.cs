using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.IO
{
    public interface IZipEntry
    {

        // The path and filename of this entry in the ZipArchive
        string Name { get; }
        string Comment { get; }
        DateTime LastModified { get; }
        long Length { get; }
        bool IsDirectory { get; }
    }
}
