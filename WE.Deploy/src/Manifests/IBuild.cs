/*
 * Contract for one build: its id, version and the artifacts it contains.
 */
using System.Collections.Generic;

namespace WE.Deploy.Manifests
{
    // ReSharper disable once InconsistentNaming
    public interface IBuild
    {
        string Id { get; }
        string Version { get; }
        IEnumerable<IArtifact> GetArtifacts();
    }
}
