/*
 * Calls the meta service's administration REST API through HttpWebRequest, with one synchronous
 * request for each interface method. Each method builds its URL from the base URI plus a fixed
 * relative path. It adds FromApplication to the query, plus the user token when the execution
 * context holds one, and traces the HTTP method and the URL without the token. POST and DELETE
 * calls then write a JSON body, and every call reads a JSON reply. GetSerializer picks the JSON
 * surrogate for both directions from the global configuration manager at each call. No method
 * catches errors from the web request or the serializer; they reach the caller as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Web;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents.REST;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using PRIVITIA.Welfare.Common.Extensions;

namespace PRIVITIA.Welfare.Common.Meta.ServiceAgents.REST
{
    /// <summary>
    /// The only state is the two constructor arguments; every call creates its own URI builder,
    /// request and serializers.
    /// </summary>
    public class AdministrationWSRestProxy : IAdministrationWS
    {
        private readonly Uri _metaServiceUri;
        /// <summary>
        /// Read on every call for the user token, so a token added to the context after
        /// construction is still sent.
        /// </summary>
        private readonly IExecutionContext _executionContext;

        public AdministrationWSRestProxy(Uri metaServiceUri, IExecutionContext executionContext)
        {
            this._metaServiceUri = metaServiceUri;
            this._executionContext = executionContext;
        }

        private UriBuilder CreateUriBuilderWhereUriEndsWithSlash()
        {
            var uri = new UriBuilder(this._metaServiceUri);
            // Appends '/' when the base path lacks one so the relative paths below join correctly:
            // base path "/meta" becomes "/meta/" and then "/meta/api/administration/domain".
            // Without it the result would be "/metaapi/administration/domain".
            if (!StringUtil.EndsWith(this._metaServiceUri.AbsolutePath, '/'))
            {
                uri.Path += "/";
            }
            return uri;
        }

        public StatusResponse CreateDomain(CreateDomainRequest request)
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();
            // DeleteDomain uses the same path, so only the HTTP method tells the service whether
            // to create or delete.
            builder.Path = $"{builder.Path}api/administration/domain";
            // Parsing the base URI's query first keeps any parameters it already has; the indexer
            // then replaces a same-named value instead of adding a second one.
            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            AddUserToken(queryParams);
            // From here on the token is part of the real request URI; only the traced copy leaves
            // it out.
            builder.Query = queryParams.ToQueryString();
            Uri uri = builder.Uri;
            // WebRequest.Create returns an HttpWebRequest for http and https URIs, which is what
            // makes this cast work.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            // The application key goes out twice: as the FromApplication query value and as the
            // User-Agent header.
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            // Traced before the body is sent, so a call that fails later still leaves its method
            // and URL in the trace.
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            var serializer = GetSerializer<CreateDomainRequest>();

            // Disposing the request stream completes the body before GetResponse is called;
            // writing must finish first.
            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                serializer.WriteObject(requestStream, request);
            }

            // GetResponse throws WebException for error status codes, so only a successful reply
            // reaches the deserializer; both the response and its stream are disposed.
            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                return (StatusResponse)GetSerializer<StatusResponse>().ReadObject(responseStream);
            }
        }

        public StatusResponse DeleteDomain(DeleteDomainRequest request)
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();
            builder.Path = $"{builder.Path}api/administration/domain";
            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            AddUserToken(queryParams);
            builder.Query = queryParams.ToQueryString();
            Uri uri = builder.Uri;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            // DELETE still carries the request object as a JSON body, written exactly as in the
            // POST methods.
            httpWebRequest.Method = "DELETE";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            var serializer = GetSerializer<DeleteDomainRequest>();

            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                serializer.WriteObject(requestStream, request);
            }

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                return (StatusResponse)GetSerializer<StatusResponse>().ReadObject(responseStream);
            }
        }

        public StatusResponse RenameDomain(RenameDomainRequest request)
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();
            // Same flow as CreateDomain, with its own path and request type.
            builder.Path = $"{builder.Path}api/administration/rename-domain";
            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            AddUserToken(queryParams);
            builder.Query = queryParams.ToQueryString();
            Uri uri = builder.Uri;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            var serializer = GetSerializer<RenameDomainRequest>();

            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                serializer.WriteObject(requestStream, request);
            }

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                return (StatusResponse)GetSerializer<StatusResponse>().ReadObject(responseStream);
            }
        }

        public StatusResponse RenameDomainId(RenameDomainIdRequest request)
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();
            // Differs from RenameDomain only in its path and request type.
            builder.Path = $"{builder.Path}api/administration/rename-domain-id";
            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            AddUserToken(queryParams);
            builder.Query = queryParams.ToQueryString();
            Uri uri = builder.Uri;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            var serializer = GetSerializer<RenameDomainIdRequest>();

            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                serializer.WriteObject(requestStream, request);
            }

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                return (StatusResponse)GetSerializer<StatusResponse>().ReadObject(responseStream);
            }
        }

        public SaveMetaKeyChangeSetResponse SaveMetaKeyChangeSet(SaveMetaKeyChangeSetRequest request)
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();
            builder.Path = $"{builder.Path}api/administration/keys";
            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            AddUserToken(queryParams);
            builder.Query = queryParams.ToQueryString();
            Uri uri = builder.Uri;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            // Only request.MetaKeys is sent, as a bare JSON array rather than the whole request
            // object.
            var serializer = GetSerializer<List<StateListItem<MetaKey>>>();

            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                serializer.WriteObject(requestStream, request.MetaKeys);
            }

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                // The reply is read as the same list type and wrapped in a new
                // SaveMetaKeyChangeSetResponse.
                var responseSerializer = GetSerializer<List<StateListItem<MetaKey>>>();
                return new SaveMetaKeyChangeSetResponse()
                {
                    MetaKeys = (List<StateListItem<MetaKey>>)responseSerializer.ReadObject(responseStream)
                };
            }
        }

        public MetaKeyChangeSetResponse LoadMetaKeyChangeSet(LoadMetaKeyChangeSetRequest request)
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();

            builder.Path = $"{builder.Path}api/administration/keys";

            var queryParams = HttpUtility.ParseQueryString(builder.Query);

            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            // This GET sends no body, so every filter travels in the query. The booleans become
            // "True" or "False" through ToString, and Type becomes whatever its ToString returns.
            queryParams["type"] = request.Type.ToString();
            queryParams["showGrandChildren"] = request.ShowGrandChildren.ToString();
            queryParams["parentKey"] = request.ParentKey;
            queryParams["export"] = request.Export.ToString();

            AddUserToken(queryParams);

            builder.Query = queryParams.ToQueryString();

            Uri uri = builder.Uri;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            // No ContentType is set because the GET calls here send no body.
            httpWebRequest.Method = "GET";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                // The reply deserializes directly into MetaKeyChangeSetResponse, unlike
                // SaveMetaKeyChangeSet, which wraps a list.
                return (MetaKeyChangeSetResponse)GetSerializer<MetaKeyChangeSetResponse>().ReadObject(responseStream);
            }
        }

        /// <summary>
        /// Returns the same response type as LoadMetaKeyChangeSet, but from the schema path and
        /// with only parentKey and showGrandChildren as filters.
        /// </summary>
        public MetaKeyChangeSetResponse LoadSchema(LoadSchemaRequest request)
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();

            builder.Path = $"{builder.Path}api/administration/schema";

            var queryParams = HttpUtility.ParseQueryString(builder.Query);

            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            queryParams["parentKey"] = request.ParentKey;
            queryParams["showGrandChildren"] = request.ShowGrandChildren.ToString();

            AddUserToken(queryParams);

            builder.Query = queryParams.ToQueryString();

            Uri uri = builder.Uri;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "GET";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                return (MetaKeyChangeSetResponse)GetSerializer<MetaKeyChangeSetResponse>().ReadObject(responseStream);
            }
        }

        /// <summary>
        /// Takes no request object; the query holds only FromApplication and, if present, the
        /// token.
        /// </summary>
        public ValidateMetaDatabaseResponse ValidateMetaData()
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();

            builder.Path = $"{builder.Path}api/administration/validate";

            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            AddUserToken(queryParams);
            builder.Query = queryParams.ToQueryString();

            Uri uri = builder.Uri;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "GET";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                return (ValidateMetaDatabaseResponse)GetSerializer<ValidateMetaDatabaseResponse>().ReadObject(responseStream);
            }
        }

        /// <summary>
        /// Sends the UserConfigurationRequest as the body of a DELETE; RenameUCApplicationKey posts
        /// the same request type to a sub-path.
        /// </summary>
        public StatusResponse RemoveUserConfiguration(UserConfigurationRequest request)
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();
            builder.Path = $"{builder.Path}api/administration/user-configuration";
            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            AddUserToken(queryParams);
            builder.Query = queryParams.ToQueryString();
            Uri uri = builder.Uri;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "DELETE";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            var serializer = GetSerializer<UserConfigurationRequest>();

            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                serializer.WriteObject(requestStream, request);
            }

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                return (StatusResponse)GetSerializer<StatusResponse>().ReadObject(responseStream);
            }
        }

        public StatusResponse RenameUCApplicationKey(UserConfigurationRequest request)
        {
            var builder = CreateUriBuilderWhereUriEndsWithSlash();
            // Same flow as RemoveUserConfiguration, but as a POST to the rename-application
            // sub-path.
            builder.Path = $"{builder.Path}api/administration/user-configuration/rename-application";
            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams["FromApplication"] = ConfigurationManager.ApplicationKey;
            AddUserToken(queryParams);
            builder.Query = queryParams.ToQueryString();
            Uri uri = builder.Uri;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.UserAgent = ConfigurationManager.ApplicationKey;
            System.Diagnostics.Trace.WriteLine($"[MetaAdminClient] {httpWebRequest.Method}: {WithoutUserToken(uri)}");

            var serializer = GetSerializer<UserConfigurationRequest>();

            using (Stream requestStream = httpWebRequest.GetRequestStream())
            {
                serializer.WriteObject(requestStream, request);
            }

            using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
            using (Stream responseStream = httpWebResponse.GetResponseStream())
            {
                return (StatusResponse)GetSerializer<StatusResponse>().ReadObject(responseStream);
            }
        }

        private void AddUserToken(NameValueCollection queryParams)
        {
            // Without a "MetaUserToken" property the URL has no UserToken key at all. With one,
            // its value replaces any UserToken already in the base query.
            if (_executionContext.Properties.TryGetValue("MetaUserToken", out string userToken))
            {
                queryParams["UserToken"] = userToken;
            }
        }

        // The user token goes to the service in the query, but stays out of what is traced.
        private static Uri WithoutUserToken(Uri uri)
        {
            // Works on a new builder made from the given Uri, so the URI used for the request
            // keeps its token; removing a key that is absent does nothing.
            var builder = new UriBuilder(uri);
            var queryParams = HttpUtility.ParseQueryString(builder.Query);
            queryParams.Remove("UserToken");
            builder.Query = queryParams.ToQueryString();
            return builder.Uri;
        }

        internal static DataContractJsonSerializer GetSerializer<T>()
        {
            // Chosen on each call. When the configuration manager instance is a
            // ConfigurationManagerImpl with UseCoreMetaService set, the core meta service
            // surrogate is used. Any other instance, or a null one, falls back to
            // RestJsonSerializerSurrogate.
            IDataContractSurrogate surrogate;
            var manager = ConfigurationManager.Instance as ConfigurationManagerImpl;
            if (manager != null && manager.UseCoreMetaService)
            {
                surrogate = new RestJsonSerializerSurrogateCoreMetaService();
            }
            else
            {
                surrogate = new RestJsonSerializerSurrogate();
            }
            // A new serializer is built each time, so a change to UseCoreMetaService takes effect
            // on the next request, and the same choice covers both writing bodies and reading
            // replies.
            return new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings { DataContractSurrogate = surrogate });
        }
    }
}
