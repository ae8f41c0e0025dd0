/*
 * Turns the V1 and V3 meta service provider contracts into HTTP POST calls with JSON bodies
 * against the REST api under one meta service address. Every operation goes through Post, which
 * builds the address with CreateUri, writes the request with the serializer from
 * AdministrationWSRestProxy.GetSerializer and reads the reply as the response type. V1 calls first
 * map their requests to V2 or V3 request types, through the private Map and ToV3 or through
 * ProviderWsMapper, and map the replies back. The only state is the base address given to the
 * constructor.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;
using Contract = PRIVITIA.Welfare.Common.Contracts.MetaService;

namespace PRIVITIA.Welfare.Common.Configuration.ServiceAgents.REST
{
    /// <summary>
    /// Calls the provider operations of the meta service's REST api (api/provider/...) as the
    /// V1 and V3 provider contracts; V1 requests and responses are mapped from and to the
    /// contract types the REST api takes.
    /// </summary>
    public class ProviderWSRestProxy : Contract.V1.IProviderWs, Contract.V3.IProviderWs
    {
        /// <summary>
        /// Base address of the meta service; CreateUri adds "api/provider/&lt;operation&gt;" to its
        /// path and keeps its query.
        /// </summary>
        private readonly Uri _metaServiceUri;

        public ProviderWSRestProxy(Uri metaServiceUri)
        {
            _metaServiceUri = metaServiceUri;
        }

        #region V1

        public LoadChangeSetResponse ExportChangeSet(LoadChangeSetRequest request)
        {
            // The reply must carry a ConfigurationValues list, because Select is called on it
            // directly; each value is mapped back to the V1 type.
            var response = Post<Contract.V2.LoadChangeSetRequest, Contract.V2.LoadChangeSetResponse>("export-change-set", Map(request));
            return new LoadChangeSetResponse { ConfigurationValues = response.ConfigurationValues.Select(ProviderWsMapper.Map).ToArray() };
        }

        /// <summary>
        /// Uses the same request mapping as ExportChangeSet and differs from it only in the
        /// operation name.
        /// </summary>
        public LoadChangeSetResponse LoadChangeSet(LoadChangeSetRequest request)
        {
            var response = Post<Contract.V2.LoadChangeSetRequest, Contract.V2.LoadChangeSetResponse>("load-change-set", Map(request));
            return new LoadChangeSetResponse { ConfigurationValues = response.ConfigurationValues.Select(ProviderWsMapper.Map).ToArray() };
        }

        public ListValuesResponse ListValues(ListValuesRequest request)
        {
            // Only these six fields are copied; TypeList becomes a list, or stays null when the V1
            // request has none.
            var contractRequest = new Contract.V2.ListValuesRequest
            {
                Domain = request.Domain,
                Key = request.Key,
                ShowGrandChildren = request.ShowGrandChildren,
                Culture = request.Culture,
                Level = request.Level,
                TypeList = request.TypeList?.ToList()
            };
            var response = Post<Contract.V2.ListValuesRequest, Contract.V2.ListValuesResponse>("list-values", contractRequest);
            return new ListValuesResponse { ConfigurationValues = response.ConfigurationValues.Select(ProviderWsMapper.Map).ToArray() };
        }

        public SaveChangeSetResponse SaveChangeSet(SaveChangeSetRequest request)
        {
            var response = Post<Contract.V2.SaveChangeSetRequest, Contract.V2.SaveChangeSetResponse>("save-change-set", ProviderWsMapper.Map(request));
            return new SaveChangeSetResponse { ConfigurationValues = response.ConfigurationValues.Select(ProviderWsMapper.Map).ToArray() };
        }

        public ListDomainsResponse ListDomains(ListDomainsRequest request)
        {
            // Goes through the explicit V3 implementation, so the call ends up at the "domains"
            // operation; ProviderWsMapper converts both the request and the reply.
            return ProviderWsMapper.Map(((Contract.V3.IProviderWs)this).ListDomains(ProviderWsMapper.Map(request)));
        }

        /// <summary>
        /// Implemented explicitly because V3 has a method of the same name with other contract
        /// types; ToV3 widens the request before it is posted to "configuration-values-for-key".
        /// </summary>
        Contract.V1.GetConfigurationResponse Contract.V1.IProviderWs.GetConfigurationValuesForKey(Contract.V1.GetConfigurationRequest request)
        {
            return ((Contract.V3.IProviderWs)this).GetConfigurationValuesForKey(ToV3(request));
        }

        public SaveChangeSetResponse ValidateData(ListDomainsRequest domain)
        {
            // The domain request is posted to "validate" as a V3 ListDomainsRequest, and the reply
            // is read as a V2 SaveChangeSetResponse.
            var response = Post<Contract.V3.ListDomainsRequest, Contract.V2.SaveChangeSetResponse>("validate", ProviderWsMapper.Map(domain));
            return new SaveChangeSetResponse { ConfigurationValues = response.ConfigurationValues.Select(ProviderWsMapper.Map).ToArray() };
        }

        public UserConfigurationResponse ReadUserConfiguration(UserConfigurationRequest request)
        {
            var response = Post<Contract.V2.UserConfigurationRequest, Contract.V2.UserConfigurationResponse>("user-configuration/read", ProviderWsMapper.Map(request));
            // Only the KeyValue of the reply is passed on.
            return new UserConfigurationResponse { KeyValue = response.KeyValue };
        }

        public bool WriteUserConfiguration(UserConfigurationRequest request)
        {
            // The JSON body of the reply is read directly as a bool.
            return Post<Contract.V2.UserConfigurationRequest, bool>("user-configuration/write", ProviderWsMapper.Map(request));
        }

        #endregion

        #region V3

        /// <summary>
        /// V3 requests are posted unchanged; the read operations below differ only in operation
        /// name and response type.
        /// </summary>
        public Contract.V3.GetConfigurationResponse GetConfigurationValuesForKey(Contract.V3.GetConfigurationRequest request)
        {
            return Post<Contract.V3.GetConfigurationRequest, Contract.V3.GetConfigurationResponse>("configuration-values-for-key", request);
        }

        public Contract.V3.GetConfigurationResponse GetConfiguration(Contract.V3.GetConfigurationRequest request)
        {
            return Post<Contract.V3.GetConfigurationRequest, Contract.V3.GetConfigurationResponse>("configuration", request);
        }

        public Contract.V3.GetConfigurationResponseTiny GetConfigurationValuesTinyForKey(Contract.V3.GetConfigurationRequest request)
        {
            return Post<Contract.V3.GetConfigurationRequest, Contract.V3.GetConfigurationResponseTiny>("configuration-values-tiny-for-key", request);
        }

        public Contract.V3.GetConfigurationResponseTiny GetConfigurationTiny(Contract.V3.GetConfigurationRequest request)
        {
            return Post<Contract.V3.GetConfigurationRequest, Contract.V3.GetConfigurationResponseTiny>("configuration-tiny", request);
        }

        public Contract.V3.GetConfigurationResponseBulk GetConfigurationBulk(Contract.V3.GetConfigurationRequest request)
        {
            return Post<Contract.V3.GetConfigurationRequest, Contract.V3.GetConfigurationResponseBulk>("configuration-bulk", request);
        }

        Contract.V3.ListDomainsResponse Contract.V3.IProviderWs.ListDomains(Contract.V3.ListDomainsRequest request)
        {
            return Post<Contract.V3.ListDomainsRequest, Contract.V3.ListDomainsResponse>("domains", request);
        }

        #endregion

        private static Contract.V2.LoadChangeSetRequest Map(LoadChangeSetRequest request)
        {
            // Only Domain, Key and Culture are carried over to the V2 request.
            return new Contract.V2.LoadChangeSetRequest { Domain = request.Domain, Key = request.Key, Culture = request.Culture };
        }

        private static Contract.V3.GetConfigurationRequest ToV3(Contract.V1.GetConfigurationRequest request)
        {
            // Levels is set to -1 for every request converted here; the other fields are copied
            // one to one.
            return new Contract.V3.GetConfigurationRequest
            {
                Culture = request.Culture,
                Domain = request.Domain,
                Key = request.Key,
                Levels = -1,
                UiCulture = request.UiCulture
            };
        }

        private Uri CreateUri(string operation)
        {
            var builder = new UriBuilder(_metaServiceUri);
            // Without the slash, the operation would be appended to the last path segment: "/meta"
            // becomes "/meta/api/provider/domains", and "/meta/" keeps its single slash.
            if (!builder.Path.EndsWith("/"))
            {
                builder.Path += "/";
            }
            builder.Path += "api/provider/" + operation;
            // Query parameters already on the base address are kept; FromApplication is added or
            // overwritten with the application key, and the collection is encoded again as the
            // query string.
            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            builder.Query = queryParams.ToString();
            return builder.Uri;
        }

        private TResponse Post<TRequest, TResponse>(string operation, TRequest request)
        {
            Uri uri = CreateUri(operation);
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            // The traced address includes the FromApplication parameter.
            System.Diagnostics.Trace.WriteLine($"[MetaProviderClient] {httpWebRequest.Method}: {uri}");

            // The body is written and its stream disposed before GetResponse is called, so the
            // whole request has been sent by then.
            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                Meta.ServiceAgents.REST.AdministrationWSRestProxy.GetSerializer<TRequest>().WriteObject(requestStream, request);
            }

            // Neither the WebException that GetResponse throws on an error status nor any other
            // failure is caught here, so both reach the caller; the response and its stream are
            // disposed even when reading fails.
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                // The cast holds because the serializer was created for TResponse.
                return (TResponse)Meta.ServiceAgents.REST.AdministrationWSRestProxy.GetSerializer<TResponse>().ReadObject(responseStream);
            }
        }
    }
}
