/*
 * Contract that writes a Manifest into a directory, returning a string from Save, and gives the
 * manifest file name.
 */
using Newtonsoft.Json;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;

namespace WE.Deploy.DAL
{
    public interface IManifestBuilderRepository
    {
        string Save(string directoryPath, Manifest manifest);
        string GetFileName();
    }
}
