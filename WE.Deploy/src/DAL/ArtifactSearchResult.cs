/*
 * Holds one artifact search hit read from JSON, with Sha1 taken from the actual_sha1 field.
 */
using Newtonsoft.Json;
using System;

namespace WE.Deploy.DAL
{
    public class ArtifactSearchResult
    {
        public string Repo { get; set; }
        public string Path { get; set; }
        public string Name { get; set; }
        public DateTime Created { get; set; }
        [JsonProperty("actual_sha1")]
        public string Sha1 { get; set; }
        public string Sha256 { get; set; }

        /// <summary>
        /// Second path segment: "app/1.4.0/app.zip" gives "1.4.0".
        /// </summary>
        public string Version => Path.Split('/')[1];
    }
}
