/*
 * Contract that loads a ManifestReader either from a directory or from a stream. The stream
 * overload takes an optional artifactory URI, and GetFileName gives the manifest file name.
 */
using System.IO;
using PRIVITIA.Welfare.Common.Data;
using Newtonsoft.Json;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;

namespace WE.Deploy.DAL
{
    public interface IManifestReaderRepository
    {
        ManifestReader Load(string directoryPath);
        ManifestReader Load(Stream stream, string artifactoryUri = null);
        string GetFileName();
    }
}
