/*
 * Manifest model read with Newtonsoft.Json. Deserialization fails when any JsonRequired property
 * (repo, artifactory, public, version, builds) is absent from the JSON. The other fields are
 * optional strings, and Builds defaults to an empty array.
 */
using Newtonsoft.Json;

namespace WE.Deploy.Entities;

public class Manifest
{
    [JsonProperty("repo")]
    [JsonRequired]
    public string Repository { get; set; }
    
    [JsonProperty("artifactory")]
    [JsonRequired]
    public string ArtifactoryUri { get; set; }
    
    [JsonProperty("public")]
    [JsonRequired]
    public bool IsPublic { get; set; }
    
    [JsonProperty("version")]
    [JsonRequired]
    public string Version { get; set; }
    
    [JsonProperty("procapitalevel")]
    public string ProcapitaLevel { get; set; }
    
    [JsonProperty("procapitaversion")]
    public string ProcapitaVersion { get; set; }
    
    [JsonProperty("created")]
    public string Created { get; set; }
    
    [JsonProperty("updateinfo")]
    public string UpdateInfoUri { get; set; }
    
    [JsonProperty("builds")]
    [JsonRequired]
    public Build[] Builds { get; set; } = [];
}
