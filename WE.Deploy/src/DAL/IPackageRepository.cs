/*
 * Contract that returns a Stream for a package name and build: the whole package, one file under a
 * source path, or the installation config found under a source path and file name.
 */
using PRIVITIA.Welfare.Common.Contracts;
using PRIVITIA.Welfare.Common.Data.Configuration;
using WE.Deploy.Entities;
using PRIVITIA.Welfare.Common.Web.Services;
using System.IO;
using System.IO.Compression;

namespace WE.Deploy.DAL
{
    public interface IPackageRepository
    {
        Stream GetPackageStream(string package, string build);
        Stream GetFileStream(string package, string build, string sourcePath, string file);
        Stream GetInstallationConfig(string package, string build, string sourcePath, string file);
    }
}
