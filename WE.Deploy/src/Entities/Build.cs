/*
 * Describes a build and its artifacts as JSON read and written with Newtonsoft.Json. Keys marked
 * Required.Always must be present when deserializing. Enum values, single or in arrays, go through
 * SafeStringEnumConverter for their type.
 */
using Newtonsoft.Json;
using WE.Deploy.Parsers;

namespace WE.Deploy.Entities
{
    public class Build
    {
        [JsonProperty("id", Required = Required.Always)]
        public string Id { get; set; }

        [JsonProperty("version", Required = Required.Always)]
        public string Version { get; set; }

        /// <summary>
        /// Required.Always makes deserialization throw if "artifacts" is missing or null. The
        /// empty-array initializer therefore only matters for objects built in code.
        /// </summary>
        [JsonProperty("artifacts", Required = Required.Always)]
        public BuildArtifact[] Artifacts { get; set; } = System.Array.Empty<BuildArtifact>();
    }

    public class BuildArtifact
    {
        [JsonProperty("id", Required = Required.Always)]
        public string Id { get; set; }

        [JsonProperty("teamName")]
        public string TeamName { get; set; }

        [JsonProperty("sha256")]
        public string Sha256 { get; set; }

        [JsonProperty("sha1")]
        public string Sha1 { get; set; }

        [JsonProperty("featureTrigger")]
        public string FeatureTrigger { get; set; }

        /// <summary>
        /// The converter is attached to this one property; the array properties below attach it per
        /// element through ItemConverterType instead.
        /// </summary>
        [JsonProperty("type", Required = Required.Always)]
        [JsonConverter(typeof(SafeStringEnumConverter<ArtifactType>))]
        public ArtifactType Type { get; set; }

        [JsonProperty("movable")]
        public bool Movable { get; set; }

        /// <summary>
        /// Both install flags are required keys, so after deserialization their value always comes
        /// from the JSON; the true defaults only apply to instances created directly.
        /// </summary>
        [JsonProperty("installCloud", Required = Required.Always)]
        public bool InstallOnCloud { get; set; } = true;

        [JsonProperty("installOnPrem", Required = Required.Always)]
        public bool InstallOnPremises { get; set; } = true;

        /// <summary>
        /// Each element of Roles and ExcludeRoles is converted on its own. The arrays are kept
        /// exactly as read, and nothing here reconciles a role that appears in both.
        /// </summary>
        [JsonProperty("roles", Required = Required.Always, ItemConverterType = typeof(SafeStringEnumConverter<ArtifactRole>))]
        public ArtifactRole[] Roles { get; set; } = System.Array.Empty<ArtifactRole>();

        [JsonProperty("excludeRoles", Required = Required.Always, ItemConverterType = typeof(SafeStringEnumConverter<ArtifactRole>))]
        public ArtifactRole[] ExcludeRoles { get; set; } = System.Array.Empty<ArtifactRole>();

        /// <summary>
        /// BusinessUnits and Countries follow the same pattern: a required array, with each entry
        /// converted through SafeStringEnumConverter for its own enum.
        /// </summary>
        [JsonProperty("businessUnits", Required = Required.Always, ItemConverterType = typeof(SafeStringEnumConverter<BusinessUnit>))]
        public BusinessUnit[] BusinessUnits { get; set; } = System.Array.Empty<BusinessUnit>();

        [JsonProperty("countries", Required = Required.Always, ItemConverterType = typeof(SafeStringEnumConverter<Country>))]
        public Country[] Countries { get; set; } = System.Array.Empty<Country>();
    }
}
