/*
 * Talks to an Artifactory server over HTTP to find build artifacts, resolve where to download
 * them, read each artifact's installation config, publish deployment manifests and promote builds.
 * Each request is built by CreateRequestMessage, which adds Basic credentials from the
 * configuration, then sent through SendWithRetryAsync on one static HttpClient and checked by
 * ThrowIfArtifactoryError before its body is parsed. Responses are either deserialized into the
 * private nested classes or walked as JSON tokens. GetBuildAsync chains the rest: an AQL search
 * lists a build's artifacts, each artifact's download URI is found by SHA-1 checksum search, and
 * its installation.config is read from inside the archive. A few methods only build URIs from the
 * configuration and send nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WE.Deploy.Entities;
using WE.Deploy.Manifests;

namespace WE.Deploy.DAL
{
	public class ArtifactoryRepository : IArtifactoryRepository, IArtifactRepository
	{
		private readonly IArtifactoryConfiguration _configuration;

		/// <summary>
		/// One client is shared by every instance and call; credentials go on each request message,
		/// not on the client, so instances with different configurations can share it.
		/// </summary>
		private static readonly HttpClient SharedHttpClient = new HttpClient();

		/// <summary>
		/// The nested classes below are only deserialization targets for the server's JSON
		/// responses; their property names must match the response fields.
		/// </summary>
		private class SearchCheckSumResults
		{
			public SearchCheckSumResults()
			{
				Results = new List<SearchCheckSumResult>();
			}

			public IEnumerable<SearchCheckSumResult> Results { get; }
		}

		private class SearchCheckSumResult
		{
			public string Uri { get; set; }
			public string DownloadUri { get; set; }
			public string Path { get; set; }
			public string Repo { get; set; }
		}

		private class ArtifactSearchResults
		{
			public IEnumerable<ArtifactSearchResult> Results { get; set; }
		}

		private class FolderInfos
		{
			public IEnumerable<FolderInfo> Children { get; set; }
		}

		private class FolderInfo
		{
			public string Uri { get; set; }
			public bool Folder { get; set; }
		}

		private class BuildResult
		{
			public IEnumerable<BuildNumber> BuildsNumbers { get; set; }
		}

		private class BuildNumber
		{
			public string Uri { get; set; }
			public DateTime Started { get; set; }
		}

		private class BuildInfoResult
		{
			public BuildInfo BuildInfo { get; set; }
		}

		private class BuildInfo
		{
			public IEnumerable<BuildStatus> Statuses { get; set; }
		}

		private class BuildStatus
		{
			public string Status { get; set; }
			public string Repository { get; set; }
		}

		public ArtifactoryRepository(IArtifactoryConfiguration configuration)
		{
			_configuration = configuration;
		}

		/// <summary>
		/// Reads the body even on success, which is harmless because SendAsync buffers the content
		/// by default and callers read it again. On failure, the message is taken from
		/// errors[0].message. A body that is not JSON, including an empty one, throws with the raw
		/// text. A 401 becomes UnauthorizedAccessException so callers can tell bad credentials
		/// apart from other failures.
		/// </summary>
		private static async Task ThrowIfArtifactoryError(HttpResponseMessage response)
		{
			var body = await response.Content.ReadAsStringAsync();
			if (!response.IsSuccessStatusCode)
			{
				string errorMessage;
				try
				{
					var json = JObject.Parse(body);
					errorMessage = json["errors"]?.First?["message"]?.ToString();
				}
				catch (Exception ex)
				{
					throw new Exception(
						$"Artifactory returned {response.StatusCode}, but the body did not contain JSON. Raw message: {body}",
						ex);
				}

				if (response.StatusCode == HttpStatusCode.Unauthorized)
				{
					if (errorMessage == null)
					{
						throw new UnauthorizedAccessException("Artifactory rejected our credentials without a message.");
					}

					throw new UnauthorizedAccessException(
						$"Artifactory rejected our credentials with the message '{errorMessage}'");
				}

				if (errorMessage == null)
				{
					throw new Exception($"Artifactory returned {response.StatusCode} without an error message.");
				}

				throw new Exception($"Artifactory returned {response.StatusCode} with the message '{errorMessage}'");
			}
		}

		/// <summary>
		/// Finds the artifacts of the most recently promoted build with the given name and
		/// promotion status, limited to items whose Type property is Web or App.
		/// </summary>
		public async Task<IEnumerable<ArtifactSearchResult>> SearchBuildArtifactsAsync(
			string buildName, string promotionStatus)
		{
			var httpClient = SharedHttpClient;
			var uri = new Uri(_configuration.Uri + "/api/search/aql");
			var json = $@"items.find(
            {{
                ""artifact.module.build.name"":""{buildName}"",
                ""artifact.module.build.promotion.status"":""{promotionStatus}"",
                ""$or"":
                [
                    {{""@Type"":""Web""}},
                    {{""@Type"":""App""}}
                ]
            }})
            .include(""repo"", ""path"", ""name"", ""created"", ""actual_sha1"", ""sha256"", ""artifact.module.build.promotion.created"", ""artifact.module.build.number"")";

			var requestMessage = CreateRequestMessage(HttpMethod.Post, uri);
			requestMessage.Content = new StringContent(json, Encoding.ASCII, "text/plain");
			var response = await SendWithRetryAsync(httpClient, requestMessage);
			await ThrowIfArtifactoryError(response);
			var content = await response.Content.ReadAsStringAsync();
			// Flattens results into artifacts, modules and builds, keeps one entry per build
			// number, and dates each build by its latest promotion. The build with the newest date
			// wins. For example, if build 12 was last promoted on day 3 and build 13 on day 5, the
			// version is "13".
			var latestVersion = JToken.Parse(content)["results"]
				.SelectMany(p => p["artifacts"].Values<JObject>())
				.SelectMany(a => a["modules"].Values<JObject>())
				.SelectMany(m => m["builds"].Values<JObject>())
				.GroupBy(b => b["build.number"].Value<string>())
				.Select(g => g.First())
				.Select(b =>
					new
					{
						Version = b["build.number"].Value<string>(),
						Date = b["build.promotions"].Values<JObject>().Select(p => p["build.promotion.created"].Value<DateTime>())
							.OrderByDescending(d => d).FirstOrDefault()
					})
				.OrderByDescending(b => b.Date)
				.FirstOrDefault();

			// With no matching build, the version is empty, so only results whose Version is empty
			// pass the filter below.
			var version = latestVersion?.Version ?? string.Empty;
			return PRIVITIA.Welfare.Common.CommonExtensions.Where(
				JsonConvert.DeserializeObject<ArtifactSearchResults>(content).Results.ToArray(), a => a.Version == version);
		}

		/// <summary>
		/// Resolves the download URI first, because the config is read from inside the downloaded
		/// archive.
		/// </summary>
		public async Task<IisAppConfig> GetInstallationConfigAsync(IArtifact artifact)
		{
			await SetDownloadUriAsync(artifact);
			artifact.TryGetDownloadUri(out var downloadUri);
			return await GetInstallationConfigAsync(artifact.Id, artifact.GetVersion(), downloadUri);
		}

		/// <summary>
		/// Does nothing when the artifact already has a URI. Otherwise the SHA-1 search must find
		/// exactly one match once the excluded repository is dropped; zero or several matches
		/// throw.
		/// </summary>
		public async Task SetDownloadUriAsync(IArtifact artifact)
		{
			if (artifact.TryGetDownloadUri(out _))
			{
				return;
			}

			var results = await GetArtifactByCheckSumAsync(artifact);
			var filteredResults = results.Results.Where(a => a.Repo != "welfare-education-local").ToArray();
			if (!filteredResults.Any())
			{
				throw new Exception("Artifact with SHA-1 " + artifact.Sha1 + " not found in Artifactory");
			}

			if (filteredResults.Length > 1)
			{
				throw new Exception("More than one artifact with the same SHA-1 " + artifact.Sha1 + " was found in Artifactory");
			}

			var downloadUri = new Uri(filteredResults.Single().DownloadUri);
			artifact.SetDownloadUri(TransformDownloadUriIfNeeded(downloadUri));
		}

		/// <summary>
		/// Only composes configuration URI, repository, build id, version and artifact id into a
		/// path; no request is sent.
		/// </summary>
		public Task<Uri> GetDownloadUriAsync(string buildId, string version, string artifactId)
		{
			var uriString = _configuration.Uri
				+ "/"
				+ _configuration.Repository
				+ "/"
				+ buildId
				+ "/"
				+ version
				+ "/"
				+ artifactId;
			return Task.FromResult(new Uri(uriString));
		}

		public async Task<IEnumerable<string>> GetBuildVersionsAsync(string buildId)
		{
			var httpClient = SharedHttpClient;
			var uri = new Uri(_configuration.Uri + "/api/build/" + buildId);
			var requestMessage = CreateRequestMessage(HttpMethod.Get, uri);
			var response = await SendWithRetryAsync(httpClient, requestMessage);
			await ThrowIfArtifactoryError(response);
			var content = await response.Content.ReadAsStringAsync();
			// Build number URIs start with a slash, which Substring(1) removes. Versions are
			// returned with the newest start time first.
			return JsonConvert.DeserializeObject<BuildResult>(content).BuildsNumbers.OrderByDescending(b => b.Started)
				.Select(b => b.Uri.Substring(1));
		}

		/// <summary>
		/// Uploads the manifest as JSON under its own repository at manifest/{version}/{file name}
		/// and returns that address.
		/// </summary>
		public async Task<Uri> PublishManifestAsync(Manifest manifest)
		{
			var httpClient = SharedHttpClient;
			var putUri = new Uri(_configuration.Uri + "/" + manifest.Repository + "/manifest/" + manifest.Version + "/" +
								 ManifestFileName);
			var requestMessage = CreateRequestMessage(HttpMethod.Put, putUri);
			var json = JsonConvert.SerializeObject(manifest);
			requestMessage.Content = new StringContent(json, Encoding.ASCII, "application/json");
			var response = await SendWithRetryAsync(httpClient, requestMessage);
			await ThrowIfArtifactoryError(response);
			return putUri;
		}

		/// <summary>
		/// Promotion is skipped, with a message instead of an error, when any existing status
		/// already equals the requested one. The check compares case-sensitively, while the target
		/// repository uses the lower-cased status.
		/// </summary>
		public async Task<string> PromoteBuildAsync(string buildName, string buildNumber, string promotionStatus, string comment,
			bool dryRun)
		{
			var httpClient = SharedHttpClient;
			var getUri = new Uri(_configuration.Uri + "/api/build/" + buildName + "/" + buildNumber);
			var requestMessage = CreateRequestMessage(HttpMethod.Get, getUri);
			var response = await SendWithRetryAsync(httpClient, requestMessage);
			await ThrowIfArtifactoryError(response);
			var content = await response.Content.ReadAsStringAsync();
			var buildInfoResult = JsonConvert.DeserializeObject<BuildInfoResult>(content);
			if (buildInfoResult.BuildInfo.Statuses.Any(s => s.Status == promotionStatus))
			{
				return "Build " + buildName + " " + buildNumber + " already promoted to " + promotionStatus;
			}

			// The target repository keeps the prefix of the first listed status's repository. For
			// example, a first status in "team-staging" promoted to "Release" targets
			// "team-release". Without any status, the prefix "welfare" is used.
			var targetRepository = "welfare-" + promotionStatus.ToLower();
			var mostRecentStatus = buildInfoResult.BuildInfo.Statuses.FirstOrDefault();
			if (mostRecentStatus != null)
			{
				targetRepository = mostRecentStatus.Repository.Split('-')[0] + "-" + promotionStatus.ToLower();
			}

			var promoteUri = new Uri(_configuration.Uri + "/api/build/promote/" + buildName + "/" + buildNumber);
			// The dry-run flag is passed through unchanged, so the same success message is
			// returned whether or not anything was actually moved.
			var json = JsonConvert.SerializeObject(new
			{
				status = promotionStatus,
				comment,
				targetRepo = targetRepository,
				dryRun,
				copy = false,
				artifacts = true,
				dependencies = true
			});
			requestMessage = CreateRequestMessage(HttpMethod.Post, promoteUri);
			requestMessage.Content = new StringContent(json, Encoding.ASCII, "application/json");
			response = await SendWithRetryAsync(httpClient, requestMessage);
			await ThrowIfArtifactoryError(response);
			return "Promoted " + buildName + " " + buildNumber + " to " + promotionStatus;
		}

		/// <summary>
		/// Built from configuration alone, the same way as the publish path but under the
		/// configured repository.
		/// </summary>
		public Task<Uri> GetManifestUriAsync(string version)
		{
			var uri = new Uri(_configuration.Uri + "/" + _configuration.Repository + "/manifest/" + version + "/" +
							  ManifestFileName);
			return Task.FromResult(uri);
		}

		/// <summary>
		/// Any exception from the AQL search, the checksum lookups or the config downloads
		/// propagates. First throws if the manifest holds no build with this id, for example when
		/// the search found nothing.
		/// </summary>
		public async Task<IBuild> GetBuildAsync(string buildId, string version)
		{
			var builder = new ManifestBuilder();
			var httpClient = SharedHttpClient;
			var uri = new Uri(_configuration.Uri + "/api/search/aql");
			var json = $@"items.find(
            {{
                ""artifact.module.build.name"" : ""{buildId}"",
                ""artifact.module.build.number"": ""{version}"",
                ""$or"":
                [
                    {{""@Type"":""Web""}},
                    {{""@Type"":""App""}}
                ]
            }})
            .include(""repo"", ""path"", ""name"", ""created"", ""actual_sha1"", ""sha256"")";

			var requestMessage = CreateRequestMessage(HttpMethod.Post, uri);
			requestMessage.Content = new StringContent(json, Encoding.ASCII, "text/plain");
			var response = await SendWithRetryAsync(httpClient, requestMessage);
			await ThrowIfArtifactoryError(response);
			var content = await response.Content.ReadAsStringAsync();
			var result = JsonConvert.DeserializeObject<ArtifactSearchResults>(content);
			foreach (var r in result.Results)
			{
				builder.AddArtifact(buildId, version, r.Name, r.Sha1, r.Sha256, r.Created);
			}

			// Each artifact gets its download URI and installation config in turn, one awaited
			// request chain at a time.
			foreach (var artifact in builder.GetArtifacts(buildId))
			{
				var installationConfig = await GetInstallationConfigAsync(artifact);
				artifact.UseInstallationConfig(installationConfig);
			}

			var manifestReader = new ManifestReader(builder.GetManifest());
			return manifestReader.GetBuilds().First(b => b.Id == buildId);
		}

		public async Task<IEnumerable<string>> GetManifestVersionsAsync()
		{
			var httpClient = SharedHttpClient;
			var uri = new Uri(_configuration.Uri + "/api/storage/" + _configuration.Repository + "/manifest");

			var requestMessage = CreateRequestMessage(HttpMethod.Get, uri);

			var response = await SendWithRetryAsync(httpClient, requestMessage);
			await ThrowIfArtifactoryError(response);
			var content = await response.Content.ReadAsStringAsync();
			// Keeps only child folders, one per published manifest version; their URIs look like
			// "/1.2", so removing slashes leaves "1.2".
			return JsonConvert.DeserializeObject<FolderInfos>(content).Children.Where(f => f.Folder)
				.Select(f => f.Uri.Replace("/", string.Empty));
		}

		/// <summary>
		/// A new ManifestRepository is created on every access just to get the file name.
		/// </summary>
		private static string ManifestFileName =>
			new ManifestRepository().GetFileName();

		/// <summary>
		/// Sends a HEAD for the installation.config entry inside the archive; a 404 returns null
		/// without retrying. Any other failure, including an error status, is retried after one
		/// second, up to three more times, on top of the retries inside SendWithRetryAsync.
		/// </summary>
		private async Task<IisAppConfig> GetInstallationConfigAsync(string artifactId, string version, Uri url, int retry = 0)
		{
			try
			{
				var uri = $"{url}!/installation.config";
				var httpClient = SharedHttpClient;
				var requestMessage = CreateRequestMessage(HttpMethod.Head, new Uri(uri));

				var response = await SendWithRetryAsync(httpClient, requestMessage);
				if (response.StatusCode == HttpStatusCode.NotFound)
				{
					return null;
				}

				await ThrowIfArtifactoryError(response);
				// The download goes through WebClient with a copy of the Authorization header that
				// was built for the HEAD request.
				using (var client = new WebClient())
				{
					client.Encoding = Encoding.Default;
					if (requestMessage.Headers.Authorization != null)
					{
						client.Headers[HttpRequestHeader.Authorization] = requestMessage.Headers.Authorization.ToString();
					}
					var content = await client.DownloadStringTaskAsync(uri);
					return IisConfigRepositoryXml.DeserializeIisAppConfig(artifactId, content, version);
				}
			}
			catch (Exception exception)
			{
				if (retry == 3)
				{
					throw new Exception("failed to download installation.config from " + url + " due to: " +
										(exception.Message ?? "Unknown"), exception);
				}

				await Task.Delay(TimeSpan.FromSeconds(1));
				return await GetInstallationConfigAsync(artifactId, version, url, retry + 1);
			}
		}

		private async Task<SearchCheckSumResults> GetArtifactByCheckSumAsync(IArtifact artifact)
		{
			var httpClient = SharedHttpClient;
			var uri = new Uri(_configuration.Uri + "/api/search/checksum?sha1=" + artifact.Sha1);
			var requestMessage = CreateRequestMessage(HttpMethod.Get, uri);
			// Asks for detailed results so each match includes its repository and download URI.
			requestMessage.Headers.Add("X-Result-Detail", "info");
			var response = await SendWithRetryAsync(httpClient, requestMessage);
			await ThrowIfArtifactoryError(response);
			var content = await response.Content.ReadAsStringAsync();
			return JsonConvert.DeserializeObject<SearchCheckSumResults>(content);
		}

		/// <summary>
		/// The configured password is stored Base64-encoded and is decoded here before being joined
		/// with the user name into the Basic header. If both user name and password are empty, the
		/// request carries no credentials.
		/// </summary>
		private HttpRequestMessage CreateRequestMessage(HttpMethod method, Uri uri)
		{
			var message = new HttpRequestMessage(method, uri);
			if (string.IsNullOrEmpty(_configuration.UserName) && string.IsNullOrEmpty(_configuration.Password))
			{
				return message;
			}

			var decodedAuth = _configuration.UserName + ":" +
							  Encoding.ASCII.GetString(Convert.FromBase64String(_configuration.Password));
			var encodedAuth = Convert.ToBase64String(Encoding.ASCII.GetBytes(decodedAuth));
			message.Headers.Authorization = new AuthenticationHeaderValue("Basic", encodedAuth);
			return message;
		}

		/// <summary>
		/// Only exceptions are retried, not error status codes. There is one second between
		/// attempts, up to four attempts in all, and the last exception is rethrown.
		/// </summary>
		private async Task<HttpResponseMessage> SendWithRetryAsync(HttpClient httpClient,
			HttpRequestMessage requestMessage,
			int retry = 0)
		{
			try
			{
				return await httpClient.SendAsync(requestMessage);
			}
			catch (Exception)
			{
				if (retry == 3)
				{
					throw;
				}

				await Task.Delay(TimeSpan.FromSeconds(1));
				// A request message cannot be sent twice, so a new one is built. Authorization
				// comes from CreateRequestMessage. The content object is reused, and only headers
				// the new message lacks, such as X-Result-Detail, are copied.
				var newRequestMessage = CreateRequestMessage(requestMessage.Method, requestMessage.RequestUri);
				newRequestMessage.Content = requestMessage.Content;
				foreach (var h in requestMessage.Headers.Where(h => newRequestMessage.Headers.All(h2 => h2.Key != h.Key)))
				{
					newRequestMessage.Headers.Add(h.Key, h.Value);
				}

				return await SendWithRetryAsync(httpClient, newRequestMessage, retry + 1);
			}
		}

		/// <summary>
		/// Download URIs on another host are moved onto the configured base. The first twelve
		/// characters, the length of "/artifactory", are cut from the path, which is then appended
		/// to the base path. For example, base path "/a" and "/artifactory/r/x.zip" give
		/// "/a/r/x.zip". A path shorter than that prefix makes Remove throw.
		/// </summary>
		private Uri TransformDownloadUriIfNeeded(Uri downloadUri)
		{
			var baseUri = new Uri(_configuration.Uri);
			if (string.Equals(baseUri.Host, downloadUri.Host, StringComparison.InvariantCultureIgnoreCase))
			{
				return downloadUri;
			}

			var newPath = baseUri.AbsolutePath + downloadUri.PathAndQuery.Remove(0, "/artifactory".Length);

			return new UriBuilder(baseUri)
			{	
				Path = newPath
			}.Uri;
		}
	}
}
