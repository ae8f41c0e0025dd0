/*
 * Builds and caches WCF client channel factories, adds a shared ServiceBusFault fault contract to
 * service operations, and wraps the artifact and identity authority services behind clients that
 * can switch to REST implementations. ChannelFactoryManagerBase keeps one process-wide dictionary
 * of opened factories, keyed by address and contract and guarded by a single lock. It attaches
 * itself to each factory as an endpoint behavior, so the owning manager and its key can be found
 * again from the factory when it faults. ArtifactService turns an identity key or artifact into a
 * service address through configuration, then creates a REST or WCF client per call depending on
 * the System_UseRestIpService feature flag. IdentityAuthorityService follows the same flag and
 * turns any failure into a failed AuthenticationResponse.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using PRIVITIA.Welfare.Common.Configuration;
    using PRIVITIA.Welfare.Common.Diagnostics;
    using PRIVITIA.Welfare.Common.Net;
    using PRIVITIA.Welfare.Common.Security;
    using V1.DataContracts;
    using V1.FaultContracts;
    using V1.ServiceContracts;

    /// <summary>
    /// Subclasses supply the actual factory construction and whether caching is attempted; the base
    /// handles caching, opening, fault cleanup and ownership checks.
    /// </summary>
    public abstract class ChannelFactoryManagerBase : IEndpointBehavior, IDisposable
    {
        /// <summary>
        /// Static, so every instance of every subclass shares the same cache and the same lock.
        /// </summary>
        private readonly static Dictionary<string, ChannelFactory> Factories = new Dictionary<string, ChannelFactory>();
        private readonly static object Lock = new object();

        private string _key;
        public string Key
        {
            get { return this._key; }
            set
            {
                // Once a non-empty key is set, assigning any different value throws, so one
                // instance serves a single address-and-contract key; re-assigning the same value
                // is allowed.
                if (!string.IsNullOrEmpty(this._key) && this._key != value)
                {
                    throw new ApplicationException("This instance can only be used for 1 endpoint and 1 contract.");
                }
                this._key = value;
            }
        }

        protected abstract bool TryToCacheChannelFactory { get; }

        /// <summary>
        /// Disposing any instance closes and clears the shared static cache, including factories
        /// created by other managers.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The channel is opened immediately and hooked to ChannelFaulted, so a faulted channel is
        /// closed, or aborted if closing throws, without caller involvement.
        /// </summary>
        public T CreateChannel<T>(EndpointAddress address, IEnumerable<IEndpointBehavior> items = null)
        {
            var result = this.GetFactory<T>(address, items).CreateChannel();
            ((IClientChannel)result).Faulted += ChannelFaulted;
            ((IClientChannel)result).Open();
            return result;
        }

        /// <summary>
        /// Unlike CreateChannel, the channel here is neither opened nor subscribed to
        /// ChannelFaulted; it is handed to WcfClient as created.
        /// </summary>
        public IWcfClient<T> CreateWcfClient<T>(EndpointAddress address, IEnumerable<IEndpointBehavior> items = null)
        {
            var factory = this.GetFactory<T>(address, items);
            var result = factory.CreateChannel();
            return new WcfClient<T>(result);
        }

        private System.ServiceModel.ChannelFactory<T> GetFactory<T>(EndpointAddress address, IEnumerable<IEndpointBehavior> items)
        {
            // Caching is skipped when the subclass disables it or when custom behaviors are
            // passed, because a cached factory could not carry per-call behaviors; such factories
            // are built fresh and never stored.
            if (!this.TryToCacheChannelFactory || items != null)
            {
                return this.CreateFactory<T>(address, items) as System.ServiceModel.ChannelFactory<T>;
            }

            lock (Lock)
            {
                // Setting Key inside the lock enforces the one-key-per-instance rule before the
                // cache is touched.
                this.Key = this.ToKey<T>(address);

                ChannelFactory factory;
                // On a miss the factory is created, opened and stored under the key; on a hit the
                // existing factory is reused.
                if (!Factories.TryGetValue(this.Key, out factory))
                {
                    factory = this.CreateFactory<T>(this.Key, address);
                }
                else
                {
                    // A cached factory carries the manager that created it as an endpoint
                    // behavior; finding a manager of another concrete type means the endpoint
                    // belongs to a different subclass, and that is rejected.
                    IEndpointBehavior[] behaviours = factory.Endpoint.EndpointBehaviors
                        .Where(b => b.GetType().IsSubclassOf(typeof(ChannelFactoryManagerBase)))
                        .ToArray();

                    if (behaviours.Any())
                    {
                        var behavior = behaviours.First();
                        if (behavior.GetType() != this.GetType())
                        {
                            throw new ApplicationException(
                                string.Format("Endpoint {0} is already in use by {1}.", this.Key, behavior.GetType()));
                        }
                    }
                }

                return factory as System.ServiceModel.ChannelFactory<T>;
            }
        }

        /// <summary>
        /// Order matters: the fault handler is attached before Open so an opening failure is still
        /// handled, and this manager is added as a behavior so GetKeyFromFactory can later recover
        /// the key.
        /// </summary>
        private ChannelFactory CreateFactory<T>(EndpointAddress address, IEnumerable<IEndpointBehavior> items = null)
        {
            var factory = this.CreateChannelFactory<T>(address, items);
            factory.Faulted += FactoryFaulted;
            factory.Open();
            factory.Endpoint.EndpointBehaviors.Add(this);
            return factory;
        }

        /// <summary>
        /// Overwrites any existing entry for the key; the caller holds Lock and has already checked
        /// for a miss.
        /// </summary>
        private ChannelFactory CreateFactory<T>(string key, EndpointAddress address)
        {
            var newFactory = this.CreateFactory<T>(address);
            Factories[key] = newFactory;
            return newFactory;
        }

        protected abstract System.ServiceModel.ChannelFactory<T> CreateChannelFactory<T>(EndpointAddress address, IEnumerable<IEndpointBehavior> items);

        protected virtual string ToKey<T>(EndpointAddress address)
        {
            return address.Uri.Scheme + "://" + address.Uri.Authority + address.Uri.AbsolutePath + "|" + typeof(T).FullName;
        }

        /// <summary>
        /// Shared by all channels from CreateChannel; Close is tried first and Abort is the
        /// fallback when Close throws.
        /// </summary>
        static private void ChannelFaulted(object sender, EventArgs e)
        {
            var channel = (IClientChannel)sender;
            try
            {
                channel.Close();
            }
            catch
            {
                channel.Abort();
            }
        }

        /// <summary>
        /// The key is read from the factory's behaviors before closing, then the entry is removed
        /// under Lock so the next GetFactory builds a new factory.
        /// </summary>
        private static void FactoryFaulted(object sender, EventArgs args)
        {
            var factory = (ChannelFactory)sender;
            var key = GetKeyFromFactory(factory);
            try
            {
                factory.Close();
            }
            catch
            {
                factory.Abort();
            }

            lock (Lock)
            {
                Factories.Remove(key);
            }
        }

        /// <summary>
        /// Returns an empty string when no manager behavior is attached, which makes the later
        /// Remove find no matching entry unless one is stored under an empty key.
        /// </summary>
        private static string GetKeyFromFactory(ChannelFactory factory)
        {
            IEndpointBehavior[] behaviours = factory.Endpoint.EndpointBehaviors
                                            .Where(b => b.GetType().IsSubclassOf(typeof(ChannelFactoryManagerBase)))
                                            .ToArray();

            var cfmb = behaviours.FirstOrDefault() as ChannelFactoryManagerBase;
            return cfmb?.Key ?? string.Empty;
        }

        /// <summary>
        /// The finalizer path (disposing false) does nothing; faulted factories are aborted because
        /// Close is not valid in that state.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            lock (Lock)
            {
                foreach (var key in Factories.Keys)
                {
                    var factory = Factories[key];

                    if (factory.State == CommunicationState.Faulted)
                        factory.Abort();
                    else
                        factory.Close();
                }
                Factories.Clear();
            }
        }



        #region IEndpointBehavior Members

        /// <summary>
        /// The manager is attached as an endpoint behavior only as a marker for ownership and key
        /// lookup, so all four hooks are empty.
        /// </summary>
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            // no binding needed
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // no runtime behavior needed
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // no runtime behavior needed
        }

        public void Validate(ServiceEndpoint endpoint)
        {
            // no validation needed
        }

        #endregion
    }

    /// <summary>
    /// Applied to a service contract interface, it makes every operation carry ServiceBusFault as a
    /// declared fault on both client and service sides.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class CommonContractExtensionsAttribute : Attribute, IContractBehavior
    {
        #region IContractBehavior Members

        public void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            foreach (ClientOperation operation in clientRuntime.Operations)
            {
               // Registers ServiceBusFault under each client operation's own action, letting the
               // client runtime recognise a fault with that detail type.
               operation.FaultContractInfos.Add(new FaultContractInfo(operation.Action, typeof(ServiceBusFault)));
            }
        }

        public void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
            foreach (OperationDescription operationDescription in contractDescription.Operations)
            {
                // Example: contract namespace urn:a, contract name IFoo and operation Get give the
                // action "urn:a/IFoo/GetServiceBusFaultFault".
                string action = operationDescription.DeclaringContract.Namespace + "/"
                    + operationDescription.DeclaringContract.Name + "/"
                    + operationDescription.Name + "ServiceBusFaultFault";

                // The fault is added only when no fault with that action exists, so applying the
                // behavior twice does not create duplicates.
                if (operationDescription.Faults.Find(action) == null)
                {
                    var fault = new FaultDescription(action);
                    fault.Name = "ServiceBusFaultFault";
                    fault.Namespace = operationDescription.DeclaringContract.Namespace;
                    fault.DetailType = typeof(ServiceBusFault);
                    operationDescription.Faults.Add(fault);
                }
            }
        }

        public void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
        }
        #endregion

        /// <summary>
        /// Common fault
        /// </summary>
        private void AddFaultContract(ClientOperation operation)
        {
        }
    }

    /// <summary>
    /// Restricts the detail type to FaultContract subclasses; every constructor forwards its
    /// arguments to FaultException unchanged.
    /// </summary>
    public class CommonFaultException<FaultType> : FaultException<FaultType> where FaultType : FaultContract
    {
        /// <summary>
        /// Common Fault
        /// </summary>
        public CommonFaultException (FaultType detail, FaultReason reason) : base(detail, reason){}

        /// <summary>
        /// Common Fault
        /// </summary>
        public CommonFaultException(FaultType detail, FaultReason reason, FaultCode code) : base(detail, reason, code) { }

        /// <summary>
        /// Common Fault
        /// </summary>
        public CommonFaultException(FaultType detail, FaultReason reason, FaultCode code, string action) : base(detail, reason, code, action) { }

    }

    /// <summary>
    /// The IArtifactService client.
    /// </summary>
    public class ArtifactService : IArtifactServiceClient
    {
        /// <summary>
        /// One lazily created factory per scheme, shared by all instances; each call creates a new
        /// channel with an explicit address.
        /// </summary>
        private static System.ServiceModel.ChannelFactory<V1.ServiceContracts.IArtifactService> _artifactServiceHttpChannelFactory;
        private static System.ServiceModel.ChannelFactory<V1.ServiceContracts.IArtifactService> _artifactServiceHttpsChannelFactory;
        private readonly string _domainId;
        private readonly ExecutionContext _nullContext;

        /// <summary>
        /// Constructor
        /// </summary>
        public ArtifactService(): this(ConfigurationManager.SystemDomainId)
        {
        }

        /// <summary>
        /// Constructor for use within a domain
        /// </summary>
        public ArtifactService(IConfigurationDomain domain) : this(domain?.DomainId)
        {
        }

        /// <summary>
        /// Constructor for use within a domain
        /// </summary>
        public ArtifactService(IExecutionContext context) : this(context?.CurrentDomain)
        {
        }

        /// <summary>
        /// Constructor for use within a domain
        /// </summary>
        public ArtifactService(string domainId)
        {
            // Every constructor chains here, so a null domain from any overload falls back to the
            // system domain.
            this._domainId = domainId ?? ConfigurationManager.SystemDomainId;
        }

        /// <summary>
        /// Create artifact
        /// </summary>
        /// <param name="identityKey">The identity key whose information is represented by the artifact</param>
        /// <returns>An artifact</returns>
        public string CreateArtifact(string identityKey)
        {
            // ToAddress runs before the try block, so its CommonException reaches the caller
            // directly rather than being rewrapped below, and the using block disposes the client
            // on every path.
            using(var proxy = CreateArtifactClient(this.ToAddress(identityKey)))
            {
                try
                {
                    V1.ServiceContracts.CreateArtifactRequest request = new V1.ServiceContracts.CreateArtifactRequest()
                    {
                        IdentityKey = identityKey,
                        DomainId = this._domainId
                    };
                    return proxy.Channel.CreateArtifact(request).Artifact;
                }
                catch (FaultException<V1.FaultContracts.ArtifactServiceFault> e)
                {
                    // Service-side faults become CommonException carrying the service's ErrorId
                    // and CorrelationId; the exception thrown here is not caught by the next catch
                    // clause.
                    throw new CommonException<ArtifactService>(e.Message, e.Detail.ErrorId, e.Detail.CorrelationId);
                }
                catch (Exception e)
                {
                    throw ErrorHandler.CreateFromSystemException((ICommunicationObject)null, "Identity Provider", "CreateArtifact failed", this._nullContext, e);
                }
            }
        }

        private string ToAddress(string keyOrArtifact)
        {
            try
            {
                // Text with no '0' has no second piece, so the index throws and lands in the catch
                // below.
                string ipAddr = Scrambler.Descramble(keyOrArtifact).Split('0')[1];
                string uri = FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService")
                    ? "mak://" + ipAddr
                    : "mak://" + ipAddr + "/ArtifactService2";
                return ConfigurationManager.GetReader(this._domainId).ReadUri(uri).ToString();
            }
            catch (Exception e)
            {
                SysLogBase log = new SysLog("ArtifactAgent", this._domainId);
                string errorMessage = "Identity Provider address failed.";
                log.AddInformation("KeyOrArtifact", keyOrArtifact);
                // Null and empty input get a specific suffix on the message; any other failure
                // keeps the generic text.
                if (keyOrArtifact == null)
                {
                    errorMessage += " Nothing to parse.";
                }
                else if (keyOrArtifact == string.Empty)
                {
                    errorMessage += " Empty string.";
                }

                string errorId = log.ReportError(errorMessage, e);
                // The error is logged first so the id returned by ReportError can travel in the
                // exception with error code 1.
                throw new CommonException<ArtifactService>(errorMessage, 1, errorId);
            }
        }

        /// <summary>
        /// Resolve an artifact
        /// </summary>
        /// <param name="artifact">The artifact to resolve</param>
        /// <returns>The users domain id based on the keypair within the artifact</returns>
        public V1.DataContracts.Token ResolveArtifact(string artifact)
        {
            // An empty resolver value makes GetAddress derive the address from the artifact
            // itself.
            return this.ResolveFederatedArtifact(artifact, this._domainId, string.Empty);
        }

        /// <summary>
        /// ResolveFederatedArtifact - resolve an artifact, directing the request to another domain for resolution
        /// </summary>
        /// <param name="artifact">The string artifact</param>
        /// <param name="federatedDomain">The domain to request against</param>
        /// <param name="resolverMak">The mak to direct the request to</param>
        /// <returns>The Token for the specified artifact</returns>
        public V1.DataContracts.Token ResolveFederatedArtifact(string artifact, string federatedDomain, string resolverMak)
        {
            return this.ResolveArtifactInternal(artifact, federatedDomain, resolverMak);
        }

        private V1.DataContracts.Token ResolveArtifactInternal(string artifact, string domain, string resolverMak)
        {
            // The address may come from a federated resolver, while the request still names the
            // target domain passed in.
            using (var proxy = CreateArtifactClient(this.GetAddress(artifact, resolverMak)))
            {
                try
                {
                    V1.ServiceContracts.ResolveArtifactRequest request = new V1.ServiceContracts.ResolveArtifactRequest()
                    {
                        Artifact = artifact,
                        DomainId = domain
                    };
                    return proxy.Channel.ResolveArtifact(request).Token;
                }
                catch (FaultException<V1.FaultContracts.ArtifactServiceFault> e)
                {
                    throw new CommonException<ArtifactService>(e.Message, e.Detail.ErrorId, e.Detail.CorrelationId);
                }
                catch (Exception e)
                {
                    throw ErrorHandler.CreateFromSystemException((ICommunicationObject)null, "Identity Provider", "ResolveArtifact failed", this._nullContext, e);
                }
            }
        }

        /// <summary>
        /// A non-empty resolver value wins; otherwise the address comes from the artifact as in
        /// CreateArtifact.
        /// </summary>
        private string GetAddress(string artifact, string resolverMak)
        {
            if (!string.IsNullOrEmpty(resolverMak))
            {
                return this.ToFederatedAddress(resolverMak);
            }
            return this.ToAddress(artifact);
        }

        private string ToFederatedAddress(string resolverMak)
        {
            // Always points at the ArtifactService2 path, resolved through this instance's domain
            // configuration, not the federated domain's.
            return ConfigurationManager.GetReader(this._domainId).ReadUri("mak://" + resolverMak + "/ArtifactService2").ToString();
        }

        private static IWcfClient<V1.ServiceContracts.IArtifactService> CreateArtifactClient(string address)
        {
            if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
            {
                int index = address.IndexOf("V1/IdentityProvider.svc", StringComparison.InvariantCultureIgnoreCase);
                if (index >= 0)
                {
                    address = address.Substring(0, index);
                }
                index = address.IndexOf("ArtifactService", StringComparison.InvariantCultureIgnoreCase);
                if (index >= 0)
                {
                    address = address.Substring(0, index);
                }
                // A trailing slash is ensured, so relative paths built on the base Uri keep its
                // last segment.
                if (!address.EndsWith("/"))
                {
                    address += "/";
                }
                return new RestArtifactService(new Uri(address));
            }
            else
            {
                // The channel is created but not opened here; WcfClient receives it as is.
                System.ServiceModel.ChannelFactory<V1.ServiceContracts.IArtifactService> factory = GetChannelFactory(address);
                var ep = new EndpointAddress(address);
                var service = factory.CreateChannel(ep);
                return new WcfClient<V1.ServiceContracts.IArtifactService>(service);
            }
        }

        /// <summary>
        /// The binary binding is chosen by scheme, and any scheme other than http or https returns
        /// null.
        /// </summary>
        private static System.ServiceModel.ChannelFactory<V1.ServiceContracts.IArtifactService> GetChannelFactory(string address)
        {
            Uri addressUri = new Uri(address);
            if (addressUri.Scheme == Uri.UriSchemeHttp)
            {
                return _artifactServiceHttpChannelFactory ??
                       (_artifactServiceHttpChannelFactory = new System.ServiceModel.ChannelFactory<V1.ServiceContracts.IArtifactService>(new BasicHttpBinaryBinding()));
            }

            if (addressUri.Scheme == Uri.UriSchemeHttps)
            {
                return _artifactServiceHttpsChannelFactory ??
                       (_artifactServiceHttpsChannelFactory = new System.ServiceModel.ChannelFactory<V1.ServiceContracts.IArtifactService>(new BasicHttpsBinaryBinding()));
            }

            return null;
        }
    }
}

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    using System;
    using PRIVITIA.Welfare.Common.Configuration;
    using PRIVITIA.Welfare.Common.Diagnostics;
    using PRIVITIA.Welfare.Common.ServiceModel.Security;
    using Services = System.ServiceModel;

    /// <summary>
    /// Identity authority service wrapper, originally located within the agent
    /// </summary>
    public class IdentityAuthorityService : IIdentityAuthority
    {
        /// <summary>
        /// Path segment appended to the provider URI for the WCF service and stripped again for the
        /// REST client.
        /// </summary>
        private const string IdentityAuthorityEndpoint = "IdentityAuthority";

        /// <summary>
        /// The service URI
        /// </summary>
        private readonly Uri _identityProviderUri;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="identityProviderUri">The uri for the identity provider</param>
        public IdentityAuthorityService(Uri identityProviderUri)
        {
            // The stored URI already includes the IdentityAuthority segment unless the REST flag
            // is on.
            this._identityProviderUri = new Uri(AppendEndpoint(identityProviderUri.ToString()));
        }

        /// <summary>
        /// Reads the feature flag on every access, so each check reflects the current flag value.
        /// </summary>
        private static bool IsRestIpService
        {
            get
            {
                return FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService");
            }
        }
        /// <summary>
        /// IIdentityAuthority service method
        /// </summary>
        /// <param name="message">The message to authenticate</param>
        /// <returns>An AuthenticationResponse</returns>
        public AuthenticationResponse Authenticate(AuthenticationMessage message)
        {
            // Client creation happens outside the try block, so exceptions from it propagate to
            // the caller.
            var client = CreateClient();

            // Every exception type is logged and swallowed; the flag only decides whether the WCF
            // client is aborted or closed in finally.
            bool needAbort = false;
            try
            {
                return client.Authenticate(message);
            }
            catch (Services.CommunicationException ce)
            {
                needAbort = true;
                Log("IIdentityAuthority, Failed to authenticate", message, ce);
            }
            catch (TimeoutException te)
            {
                needAbort = true;
                Log("IIdentityAuthority, Failed to authenticate", message, te);
            }
            catch (Exception e)
            {
                needAbort = true;
                Log("IIdentityAuthority, Failed to authenticate", message, e);
            }
            finally
            {
                // REST clients are never closed or aborted here; a WCF client is aborted after a
                // failure, and on success it is closed, with Abort as the fallback when Close
                // throws.
                if (needAbort && !IsRestIpService)
                {
                    ((Services.ICommunicationObject)client).Abort();
                }
                else if (!IsRestIpService)
                {
                    try
                    {
                        ((Services.ICommunicationObject)client).Close();
                    }
                    catch
                    {
                        ((Services.ICommunicationObject)client).Abort();
                    }
                }
            }

            // Reached only after a caught exception; the caller sees a Failure status with no user
            // properties, not an exception.
            return new AuthenticationResponse()
            {
                Status = AuthenticationResponseStatus.Failure,
                UserProperties = null,
            };
        }

        /// <summary>
        /// Only authentication is supported; password changes always throw.
        /// </summary>
        public ChangePasswordResponse ChangePassword(ChangePasswordMessage message)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Create service the client
        /// </summary>
        /// <returns></returns>
        private IIdentityAuthority CreateClient()
        {
            IIdentityAuthority proxy;
            
            if (IsRestIpService)
            {
                string address = _identityProviderUri.ToString();
                int index = address.IndexOf("V1/IdentityProvider.svc", StringComparison.InvariantCultureIgnoreCase);
                if (index >= 0)
                {
                    address = address.Substring(0, index);
                }
                if (address.EndsWith(@"/" + IdentityAuthorityEndpoint))
                {
                    int lastIndex = address.LastIndexOf(@"/" + IdentityAuthorityEndpoint);
                    address = address.Substring(0, lastIndex);
                }
                if (!address.EndsWith("/"))
                {
                    address += "/";
                }

                return new RestIdentityAuthority(new Uri(address));
            }
            else
            {
                var endPointAddress = new Services.EndpointAddress(this._identityProviderUri);
                // Only the exact scheme "https" selects the https binding; every other scheme gets
                // the plain http binding.
                if (_identityProviderUri.Scheme == "https")
                {
                    proxy = Services.ChannelFactory<IIdentityAuthority>.CreateChannel(new BasicHttpsBinaryBinding(), endPointAddress);
                }
                else
                {
                    proxy = Services.ChannelFactory<IIdentityAuthority>.CreateChannel(new BasicHttpBinaryBinding(), endPointAddress);
                }
            }
            return proxy;
        }

        /// <summary>
        /// Null or empty input is returned unchanged, so the constructor's new Uri then throws for
        /// empty text.
        /// </summary>
        private static string AppendEndpoint(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return uri;
            }

            // Do nothing for restful iIdp
            if (IsRestIpService)
            {
                return uri;
            }

            UriBuilder uriBuilder = new UriBuilder(uri);
            string path = uriBuilder.Path;
            if (path.EndsWith(@"/" + IdentityAuthorityEndpoint))
            {
                return uri;
            }
            uriBuilder.Path = path.EndsWith("/") ? path + IdentityAuthorityEndpoint : path + "/" + IdentityAuthorityEndpoint;
            return uriBuilder.Uri.ToString();
        }

        /// <summary>
        /// Logs under the system domain with the target URI and the authentication method, so
        /// failures can be traced without the message body.
        /// </summary>
        private void Log(string message, AuthenticationMessage authMessage, Exception e)
        {
            var log = new SysLog("IdentityAuthorityService", ConfigurationManager.SystemDomain) as SysLogBase;
            log.AddInformation("Uri", this._identityProviderUri.ToString());
            log.AddInformation("Method", authMessage.Method);
            log.ReportError(message, e);
        }
    }
}
