/*
 * Implements IFeatureWS by calling a remote Feature HTTP service. Each public method builds a
 * request URI from an operation name, a feature id and an optional domain, culture or domain id,
 * then blocks on GetAsync or PostAsync for the typed JSON result. Both helpers build their request
 * in CreateRequestMessage, which needs an identity key in the execution context's properties and
 * turns it into an Authorization artifact. Every instance shares one static HttpClient, so its
 * five-minute timeout applies to every call. Failed status codes are logged through SysLog and
 * rethrown as CommonException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.ServiceModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using WE.Deploy.Parsers;

namespace WE.Deploy.Gateways
{
  internal class FeatureApiFacade : IFeatureWS
  {
    /// <summary>
    /// Created once in the static constructor and shared by every instance, so connections are
    /// pooled across facades.
    /// </summary>
    private static readonly HttpClient Client;
    private readonly Uri _baseUri;
    private readonly IExecutionContext _context;

    static FeatureApiFacade()
    {
      Client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };
    }

    public FeatureApiFacade(Uri baseUri, IExecutionContext context)
    {
      if (baseUri == null)
      {
        throw new ArgumentNullException(nameof(baseUri));
      }

      // The trailing slash matters because a relative URI resolves by replacing the base's last
      // segment. With base path /api/feature, resolving activate/x gives /api/activate/x; with
      // /api/feature/ it gives /api/feature/activate/x.
      var uriBuilder = new UriBuilder(baseUri);
      if (!uriBuilder.Path.EndsWith("/"))
      {
        uriBuilder.Path += "/";
      }

      _baseUri = uriBuilder.Uri;
      _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public FeatureResult ActivateFeature(string domainOrCustomer, string featureId, string culture)
    {
      Uri requestUri = CreateRequestUri("activate", featureId, domainOrCustomer, culture);
      // Blocks on the async call. The helpers use ConfigureAwait(false), so their continuations
      // don't need the caller's synchronization context while it waits here.
      return PostAsync<FeatureResult>(requestUri).GetAwaiter().GetResult();
    }

    public FeatureResult DeactivateFeature(string domainOrCustomer, string featureId, string culture)
    {
      Uri requestUri = CreateRequestUri("deactivate", featureId, domainOrCustomer, culture);
      return PostAsync<FeatureResult>(requestUri).GetAwaiter().GetResult();
    }

    public FeatureDescription GetFeatureDescription(string featureId, string culture, string domainId = "")
    {
      // No domain is sent here. domainId defaults to an empty string, which CreateRequestUri
      // leaves out of the query.
      Uri requestUri = CreateRequestUri("getdescription", featureId, null, culture, domainId);
      return GetAsync<FeatureDescription>(requestUri).GetAwaiter().GetResult();
    }

    public FeatureValues GetFeatureValues(string domainOrCustomer, string featureId)
    {
      Uri requestUri = CreateRequestUri("getvalues", featureId, domainOrCustomer);
      return GetAsync<FeatureValues>(requestUri).GetAwaiter().GetResult();
    }

    public bool IsManagedFeature(string featureId)
    {
      Uri requestUri = CreateRequestUri("ismanaged", featureId);
      var result = GetAsync<IsManagedFeatureResult>(requestUri).GetAwaiter().GetResult();
      return result.IsManaged;
    }

    public FeatureResult RunOperationalWsInstallWithCredentials(string domainOrCustomer, string featureId, string source, string username, string password)
    {
      Uri requestUri = CreateRequestUri("runinstall", featureId, domainOrCustomer);
      // The credentials travel in the JSON body, named source, username and password by the
      // camel-case settings in CreateRequestMessage.
      var param = new RunInstallParameters(source, username, password);
      return PostAsync<FeatureResult>(requestUri, param).GetAwaiter().GetResult();
    }

    public FeatureResult SetFeatureValues(string domainOrCustomer, string featureId, FeatureValues values, string culture)
    {
      Uri requestUri = CreateRequestUri("setvalues", featureId, domainOrCustomer, culture);
      return PostAsync<FeatureResult>(requestUri, values).GetAwaiter().GetResult();
    }

    private async Task<T> GetAsync<T>(Uri requestUri)
    {
      HttpRequestMessage request = CreateRequestMessage(HttpMethod.Get, requestUri);
      // ResponseHeadersRead returns as soon as the headers arrive, so the status is checked before
      // the body is read. Exceptions from SendAsync itself, such as a timeout, happen outside the
      // try and propagate unwrapped.
      using (HttpResponseMessage response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
      {
        try
        {
          response.EnsureSuccessStatusCode();
        }
        catch (HttpRequestException ex)
        {
          // Only a failed status code reaches here. The URL is attached to the log entry, and the
          // text returned by ReportError is passed to CommonException along with the original
          // exception.
          var log = new SysLog("PRIVITIA.Welfare.Common.Deploy.Gateways.FeatureApiFacade", _context);
          log.AddInformation("Url", requestUri.ToString());
          string message = log.ReportError("Failed to call Feature service (GET)", ex);
          throw new CommonException("Failed to call Feature service (GET)", message, ex);
        }

        string json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

        // FeatureValues is read with FieldValueApiJsonConverter, the same converter used for
        // request bodies. Every other result type is read with default Json.NET settings.
        if (typeof(T) == typeof(FeatureValues))
        {
          return JsonConvert.DeserializeObject<T>(json, new FieldValueApiJsonConverter());
        }

        return JsonConvert.DeserializeObject<T>(json);
      }
    }

    private async Task<T> PostAsync<T>(Uri requestUri, object contentAsObject = null)
    {
      HttpRequestMessage request = CreateRequestMessage(HttpMethod.Post, requestUri, contentAsObject);

      using (HttpResponseMessage response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
      {
        try
        {
          response.EnsureSuccessStatusCode();
        }
        catch (HttpRequestException ex)
        {
          var log = new SysLog("PRIVITIA.Welfare.Common.Deploy.Gateways.FeatureApiFacade", _context);
          log.AddInformation("Url", request.RequestUri.ToString());
          string message = log.ReportError("Failed to call Feature service (POST)", ex);
          throw new CommonException("Failed to call Feature service (POST)", message, ex);
        }

        // POST responses are streamed from the body straight into Json.NET with default settings,
        // without the converter that GetAsync applies to FeatureValues.
        using (var reader = new JsonTextReader(new StreamReader(await response.Content.ReadAsStreamAsync().ConfigureAwait(false))))
        {
          return JsonSerializer.Create().Deserialize<T>(reader);
        }
      }
    }

    private HttpRequestMessage CreateRequestMessage(HttpMethod httpMethod, Uri requestUri, object contentAsObject = null)
    {
      // A missing or empty identity key stops the request before anything is sent, reported as an
      // ArgumentNullException for identityKey.
      _context.Properties.TryGetValue("Common.Welfare.IdentityKey", out string identityKey);

      if (string.IsNullOrEmpty(identityKey))
      {
        throw new ArgumentNullException(nameof(identityKey));
      }

      var request = new HttpRequestMessage(httpMethod, requestUri);
      request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

      // A fresh artifact is created from the identity key for each request and sent under the
      // FeatureArtifact authorization scheme.
      string encryptedArtifact = new ArtifactService(_context).CreateArtifact(identityKey);
      request.Headers.Authorization = new AuthenticationHeaderValue("FeatureArtifact", encryptedArtifact);

      if (contentAsObject != null)
      {
        // Bodies use camelCase property names, enums written as strings and the field-value
        // converter. Without a body object the request carries no content.
        JsonSerializerSettings serializerSettings = new JsonSerializerSettings
        {
          ContractResolver = new CamelCasePropertyNamesContractResolver(),
          Converters = new JsonConverter[] { new FieldValueApiJsonConverter(), new StringEnumConverter() },
        };

        string jsonContent = JsonConvert.SerializeObject(contentAsObject, serializerSettings);
        request.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
      }

      return request;
    }

    /// <summary>
    /// Builds base + api/featureId and adds only the non-empty optional values as the domain,
    /// culture and domainId query parameters. For example, api getvalues, feature F1 and domain d1
    /// give .../getvalues/F1 with domain=d1. An empty api or featureId throws
    /// ArgumentNullException.
    /// </summary>
    private Uri CreateRequestUri(string api, string featureId, string domain = null, string culture = null, string domainId = null)
    {
      var parameters = new Dictionary<string, string>();

      if (string.IsNullOrEmpty(api))
      {
        throw new ArgumentNullException(nameof(api));
      }

      if (string.IsNullOrEmpty(featureId))
      {
        throw new ArgumentNullException(nameof(featureId));
      }

      if (!string.IsNullOrEmpty(domain))
      {
        parameters["domain"] = domain;
      }

      if (!string.IsNullOrEmpty(culture))
      {
        parameters["culture"] = culture;
      }

      if (!string.IsNullOrEmpty(domainId))
      {
        parameters["domainId"] = domainId;
      }

      return new Uri(_baseUri, $"{api}/{featureId}").AddQueryStringParameters(parameters);
    }

    private class RunInstallParameters
    {
      public RunInstallParameters(string source, string username, string password)
      {
        Source = source;
        Username = username;
        Password = password;
      }

      public string Source { get; }

      public string Username { get; }

      public string Password { get; }
    }

    private class IsManagedFeatureResult
    {
      public bool IsManaged { get; set; }
    }
  }
}
