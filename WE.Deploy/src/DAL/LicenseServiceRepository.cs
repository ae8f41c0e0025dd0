/*
 * Queries a remote HTTP API for build versions, manifest versions, manifest download URIs and
 * artifact download URIs, and assembles a build from the artifact ids listed for one build
 * version. If license keys were given, manifest and artifact-download requests go to the license
 * server base URL with the keys as repeated "licenses" query parameters; otherwise they go to the
 * license service base URL from system-domain configuration. Every request goes through one static
 * HttpClient. GetBuildAsync feeds artifact ids into a ManifestBuilder, attaches each artifact's
 * installation config fetched through GetDownloadUriAsync, then reads the build back through a
 * ManifestReader.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;

namespace WE.Deploy.DAL
{
    public class LicenseServiceRepository : IArtifactRepository
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly bool _useStaging;
        /// <summary>
        /// With the params constructors, passing no keys gives an empty array, which selects the
        /// license service URLs and the "/builds/private/" artifact path.
        /// </summary>
        private readonly string[] _licenseKeys;

        /// <summary>
        /// One client is shared by every instance and every request here rather than created per
        /// call.
        /// </summary>
        private static readonly HttpClient SharedHttpClient = new HttpClient();
        
        public LicenseServiceRepository(IConfigurationManager configurationManager, params string[] licenseKeys)
            : this(configurationManager, false, licenseKeys)
        {
        }

        /// <summary>
        /// The staging flag only adds a "/staging" segment to manifest URLs; build and artifact
        /// URLs ignore it.
        /// </summary>
        public LicenseServiceRepository(IConfigurationManager configurationManager, bool useStaging, params string[] licenseKeys)
        {
            _configurationManager = configurationManager;
            _useStaging = useStaging;
            _licenseKeys = licenseKeys;
        }

        public async Task SetDownloadUriAsync(IArtifact artifact)
        {
            var downloadUri = await GetDownloadUriAsync(artifact.GetBuildId(), artifact.GetVersion(), artifact.Id);
            artifact.SetDownloadUri(downloadUri);
        }

        public async Task<Uri> GetDownloadUriAsync(string buildId, string version, string artifactId)
        {
            string requestUrl;
            
            if (_licenseKeys.Any())
            {
                // Keys are joined unchanged, so keys A and B give "?licenses=A&licenses=B",
                // appended after the trailing slash as ".../artifactId/?licenses=A&licenses=B".
                var licenses = "?licenses=" + string.Join("&licenses=", _licenseKeys);
                requestUrl = $"{GetLicenseServerUrl()}/builds/{buildId}/{version}/{artifactId}/{licenses}";
            }
            else
            {
                requestUrl = $"{GetLicenseServiceUrl()}/builds/private/{buildId}/{version}/{artifactId}/";
            }

            var httpClient = SharedHttpClient;
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            var httpResponse = await httpClient.SendAsync(httpRequest);

            // A 401 yields null instead of an exception; GetInstallationConfigAsync treats that as
            // "no config", and SetDownloadUriAsync passes the null on to the artifact.
            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                return null;
            }

            // Any other non-success status throws HttpRequestException.
            httpResponse.EnsureSuccessStatusCode();

            // The body must be JSON with a DownloadUri property; new Uri throws if that is missing
            // or not an absolute URI.
            var downloadUri = JsonConvert.DeserializeObject<ArtifactDownloadUri>(await httpResponse.Content.ReadAsStringAsync());

            return new Uri(downloadUri.DownloadUri);
        }

        public async Task<IEnumerable<string>> GetBuildVersionsAsync(string buildId)
        {
            // Build versions always come from the license service URL, with no license keys.
            var requestUrl = $"{GetLicenseServiceUrl()}/builds/{buildId}/";

            var httpClient = SharedHttpClient;
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            var httpResponse = await httpClient.SendAsync(httpRequest);
            httpResponse.EnsureSuccessStatusCode();

            var builds = JsonConvert.DeserializeObject<BuildVersions>(await httpResponse.Content.ReadAsStringAsync());
            // Sorting uses the default string comparer, not version order, so "9.1" and "10.0"
            // come back as "9.1" then "10.0".
            return builds.Versions.OrderByDescending(v => v);
        }

        public async Task<IEnumerable<string>> GetManifestVersionsAsync()
        {
            string requestUrl;
            var staging = _useStaging ? "/staging" : string.Empty;

            if (_licenseKeys.Any())
            {
                var licenses = "?licenses=" + string.Join("&licenses=", _licenseKeys);
                requestUrl = $"{GetLicenseServerUrl()}/manifests{staging}{licenses}";
            }
            else
            {
                requestUrl = $"{GetLicenseServiceUrl()}/manifests{staging}";
            }

            var httpClient = SharedHttpClient;
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            var httpResponse = await httpClient.SendAsync(httpRequest);
            httpResponse.EnsureSuccessStatusCode();

            var builds = JsonConvert.DeserializeObject<ManifestVersions>(await httpResponse.Content.ReadAsStringAsync());
            return builds.Versions.OrderByDescending(v => v);
        }

        public async Task<Uri> GetManifestUriAsync(string version)
        {
            string requestUrl;
            var staging = _useStaging ? "/staging" : string.Empty;
            
            if (_licenseKeys.Any())
            {
                var licenses = "?licenses=" + string.Join("&licenses=", _licenseKeys);
                // The file name comes from ManifestRepository, giving for example
                // ".../manifests/staging/1.2/manifest.json/?licenses=A".
                requestUrl = $"{GetLicenseServerUrl()}/manifests{staging}/{version}/{new ManifestRepository().GetFileName()}/{licenses}";
            }
            else
            {
                requestUrl = $"{GetLicenseServiceUrl()}/manifests{staging}/{version}/{new ManifestRepository().GetFileName()}/";
            }

            var httpClient = SharedHttpClient;
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            var httpResponse = await httpClient.SendAsync(httpRequest);
            httpResponse.EnsureSuccessStatusCode();

            var downloadUri = JsonConvert.DeserializeObject<ManifestUri>(await httpResponse.Content.ReadAsStringAsync());

            return new Uri(downloadUri.DownloadUri);
        }

        public async Task<IBuild> GetBuildAsync(string buildId, string version)
        {
            // Artifacts are added with empty strings and today's date, since the build listing
            // only supplies ids.
            var builder = new ManifestBuilder();
            var requestUrl = $"{GetLicenseServiceUrl()}/builds/{buildId}/{version}/";

            var httpClient = SharedHttpClient;
            var httpRequest = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            var httpResponse = await httpClient.SendAsync(httpRequest);

            foreach (var artifactId in JsonConvert.DeserializeObject<BuildArtifacts>(await httpResponse.Content.ReadAsStringAsync()).Ids)
            {
                builder.AddArtifact(buildId, version, artifactId, string.Empty, string.Empty, DateTime.Today);
            }

            foreach (var artifact in builder.GetArtifacts(buildId))
            {
                // Configs are fetched one artifact at a time; a null config is passed on when none
                // exists or access is refused.
                var iisAppConfig = await GetInstallationConfigAsync(artifact);
                artifact.UseInstallationConfig(iisAppConfig);
            }

            // First throws InvalidOperationException if the built manifest holds no build with
            // this id.
            return new ManifestReader(builder.GetManifest()).GetBuilds().First(b => b.Id == buildId);
        }

        private async Task<IisAppConfig> GetInstallationConfigAsync(IArtifact artifact)
        {
            // The config artifact id replaces ".zip" with ".config" ignoring case, so "Web.ZIP" is
            // looked up as "Web.config".
            var downloadUri = await GetDownloadUriAsync(artifact.GetBuildId(), artifact.GetVersion(), StringUtil.Replace(artifact.Id, ".zip", ".config", StringComparison.InvariantCultureIgnoreCase));
            if (downloadUri == null)
            {
                return null;
            }

            var httpClient = SharedHttpClient;
            // A HEAD request checks for 404 before downloading; any other status falls through to
            // the download.
            var httpRequest = new HttpRequestMessage(HttpMethod.Head, downloadUri);
            var httpResponse = await httpClient.SendAsync(httpRequest);

            if (httpResponse.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }

            using (var client = new WebClient())
            {
                // The body is decoded with Encoding.Default, then parsed as an IIS app config tied
                // to the artifact id and version.
                client.Encoding = Encoding.Default;
                var downloadString = await client.DownloadStringTaskAsync(downloadUri);
                return IisConfigRepositoryXml.DeserializeIisAppConfig(artifact.Id, downloadString, artifact.GetVersion());
            }
        }

        /// <summary>
        /// Falls back to a fixed URL when configuration is not initialized or the key cannot be
        /// read; otherwise returns the configured URI.
        /// </summary>
        private string GetLicenseServerUrl()
        {
            if (!_configurationManager.IsInitialized)
            {
                return "https://licenses.example/WE.License.Web/api/v1";
            }

            if (!_configurationManager.GetReader(ConfigurationManager.SystemDomainId)
                .TryReadUri("mak://licenseserver_web/api/v1", out var downloadUri))
            {
                return "https://licenses.example/WE.License.Web/api/v1";
            }

            return downloadUri.ToString();
        }

        /// <summary>
        /// Unlike GetLicenseServerUrl, this has no fallback and always reads through the
        /// configuration reader.
        /// </summary>
        private string GetLicenseServiceUrl()
        {
            return _configurationManager.GetReader(ConfigurationManager.SystemDomainId)
                .ReadUri("mak://WeServicesBase/WE.License.Service/api/v1").ToString();
        }

        /// <summary>
        /// These classes mirror the JSON bodies; Newtonsoft matches property names ignoring case.
        /// </summary>
        private class ArtifactDownloadUri
        {
            public string DownloadUri { get; set; }
        }

        private class BuildVersions
        {
            public IEnumerable<string> Versions { get; set; }
        }

        public class BuildArtifacts
        {
            public IEnumerable<string> Ids { get; set; }
        }

        private class ManifestVersions
        {
            public IEnumerable<string> Versions { get; set; }
        }

        public class ManifestUri
        {
            public string DownloadUri { get; set; }
        }
    }
}
