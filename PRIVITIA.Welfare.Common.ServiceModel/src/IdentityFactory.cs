/*
 * Client for a remote identity service that creates identities and principals, removes them and
 * checks whether one exists. Each public method builds a short-lived client through
 * CreateClient<T>, sends one request stamped with the domain id, and disposes the client when the
 * using block ends. CreateClient<T> returns either a REST client or a WCF binary channel,
 * depending on a system feature flag. Remove and exists calls get the service address from the
 * identity key itself through ToBaseAddress, while create calls take the address from the caller.
 * Typed service faults become CommonException<IdentityFactory>, and other errors go through
 * ErrorHandler.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.Common.Net;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.ServiceModel.V1;
using PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class IdentityFactory
    {
        #region Private variables

        /// <summary>
        /// Text cut from REST addresses in CreateClient&lt;T&gt;, and also the log source name used
        /// in ToBaseAddress.
        /// </summary>
        private const string IdentityFactoryEndpoint = "IdentityFactory";

        private readonly string _domainId;

        /// <summary>
        /// Never assigned, so every ErrorHandler call below passes a null execution context.
        /// </summary>
        private readonly ExecutionContext _nullContext;

        #endregion Private variables

        #region Public methods

        /// <summary>
        /// The ?. lets a null domain through, leaving _domainId null, and that null is then sent
        /// with every request.
        /// </summary>
        public IdentityFactory(IConfigurationDomain domain): this(domain?.DomainId) {}

        public IdentityFactory(string domainId)
        {
            _domainId = domainId;
        }

        /// <summary>
        /// Returns the key the service assigns to the new identity. The RuntimeContext entry is
        /// written into the caller's dictionary before the call, so the caller sees it afterwards
        /// and any value already under that name is replaced. A null dictionary throws here,
        /// outside the try, so that error is not wrapped.
        /// </summary>
        public string CreateIdentity(string baseAddress, Dictionary<string, string> properties)
        {
            using (var client = CreateClient(baseAddress))
            {
                properties["RuntimeContext"] = SecurityRuntimeContext.GetCurrent().Name;
                try
                {
                    var request = new CreateIdentityRequest
                    {
                        DomainId = _domainId,
                        Properties = properties
                    };
                    return client.Channel.CreateIdentity(request).Key;
                }
                catch (FaultException<IdentityFactoryFault> ex)
                {
                    // Service faults keep their ErrorId and CorrelationId. This catch must stay
                    // ahead of the general Exception catch, which would otherwise take them.
                    throw new CommonException<IdentityFactory>(ex.Message, ex.Detail.ErrorId, ex.Detail.CorrelationId);
                }
                catch (Exception ex)
                {
                    // Any other failure, such as transport errors, is handed to ErrorHandler with
                    // no communication object.
                    throw ErrorHandler.CreateFromSystemException(null, "IdentityProvider",
                        "CreateIdentity failed", _nullContext, ex);
                }
            }
        }

        /// <summary>Removes a previously stored Identity and related data.</summary>
        /// <requestType cref="RemoveIdentityRequest" />
        /// <responseType cref="RemoveIdentityResponse" />
        public void RemoveIdentity(string identityKey)
        {
            // The target address comes from the key, not from the caller. A key that cannot be
            // mapped fails in ToBaseAddress before the try, so it surfaces as ToBaseAddress's own
            // InvalidArgument error rather than through the catches below.
            using (var client = CreateClient<IIdentityFactory>(ToBaseAddress(identityKey)))
            {
                try
                {
                    var request = new RemoveIdentityRequest
                    {
                        DomainId = _domainId,
                        IdentityKey = identityKey
                    };
                    client.Channel.RemoveIdentity(request);
                }
                catch (FaultException<IdentityFactoryFault> ex)
                {
                    throw new CommonException<IdentityFactory>(ex.Message, ex.Detail.ErrorId, ex.Detail.CorrelationId);
                }
                catch (Exception ex)
                {
                    throw ErrorHandler.CreateFromSystemException(null, "IdentityProvider",
                        "RemoveIdentity failed", _nullContext, ex);
                }
            }
        }

        /// <summary>Checks if an identity exists with the specified key.</summary>
        /// <requestType cref="ExistsIdentityRequest" />
        /// <responseType cref="ExistsIdentityResponse" />
        public bool ExistsIdentity(string identityKey)
        {
            // Null or empty keys return false without a network call, which also keeps them away
            // from ToBaseAddress, where they would throw.
            if (string.IsNullOrEmpty(identityKey))
            {
                return false;
            }
            // Uses the IIdentityFactory2 contract because only that contract carries
            // ExistsIdentity; the other methods use the base contract.
            using (var client = CreateClient<IIdentityFactory2>(ToBaseAddress(identityKey)))
            {
                try
                {
                    var request = new ExistsIdentityRequest
                    {
                        DomainId = _domainId,
                        IdentityKey = identityKey
                    };
                    return client.Channel.ExistsIdentity(request).Exists;
                }
                catch (EndpointNotFoundException)
                {
                    //fallback to old identity factory service when new service is not deployed
                    try
                    {
                        //old identity factory doesn't have ExistsIdentity method
                        //we are going to use ArtifactService instead and check if identityKey is in artifact service context key/values 
                        var artifactService = new ArtifactService(_domainId);
                        // This is the fallback for when the endpoint is not found. Resolving only
                        // succeeds for a known key, so reaching the return below means the
                        // identity exists.
                        var artifact = artifactService.CreateArtifact(identityKey);
                        artifactService.ResolveArtifact(artifact);
                        return true;
                    }
                    catch (CommonException<ArtifactService> ce)
                    {
                        // ArtifactDoesntExist is the only outcome read as false; other artifact
                        // errors are rethrown with their ids kept. Exceptions thrown inside this
                        // catch block are not seen by the sibling catch clauses below, so other
                        // exception types from the fallback propagate unchanged.
                        if (ce.ErrorId == (int)ErrorId.ArtifactDoesntExist)
                        {
                            return false;
                        }
                        throw new CommonException<IdentityFactory>(ce.Message, ce.ErrorId, ce.CorrelationId);
                    }
                }
                catch (FaultException<IdentityFactoryFault> ex)
                {
                    throw new CommonException<IdentityFactory>(ex.Message, ex.Detail.ErrorId, ex.Detail.CorrelationId);
                }
                catch (Exception ex)
                {
                    throw ErrorHandler.CreateFromSystemException(null, "IdentityProvider",
                        "ExistsIdentity failed", _nullContext, ex);
                }
            }
        }

        /// <summary>
        /// Same flow as CreateIdentity, including the RuntimeContext write into the caller's
        /// dictionary, but it returns the key of the new principal.
        /// </summary>
        public string CreatePrincipal(string baseAddress, Dictionary<string, string> properties)
        {
            using (var client = CreateClient(baseAddress))
            {
                properties["RuntimeContext"] = SecurityRuntimeContext.GetCurrent().Name;
                try
                { 
                    var request = new CreatePrincipalRequest
                    {
                        DomainId = _domainId,
                        Properties = properties
                    };
                    return client.Channel.CreatePrincipal(request).Key;
                }
                catch (FaultException<IdentityFactoryFault> ex)
                {
                    throw new CommonException<IdentityFactory>(ex.Message, ex.Detail.ErrorId, ex.Detail.CorrelationId);
                }
                catch (Exception ex)
                {
                    throw ErrorHandler.CreateFromSystemException(null, "IdentityProvider",
                        "CreatePrincipal failed", _nullContext, ex);
                }
            }
        }

        /// <summary>
        /// Shorthand for the base IIdentityFactory contract, used by both create methods.
        /// </summary>
        private static IWcfClient<IIdentityFactory> CreateClient(string baseAddress)
        {
            return CreateClient<IIdentityFactory>(baseAddress);
        }

        private static IWcfClient<T> CreateClient<T>(string baseAddress) where T : IIdentityFactory
        {
            // The flag is read on every call, so toggling it switches the transport for the next
            // request without rebuilding this object.
            if (FeatureControl.HasFeature(ConfigurationManager.SystemDomainId, "System_UseRestIpService"))
            {
                var localAddress = baseAddress;
                // for REST usage, strip off a leading WCF path if it exists
                var identityProviderIndex = localAddress.IndexOf("V1/IdentityProvider.svc", StringComparison.InvariantCultureIgnoreCase);
                if (identityProviderIndex >= 0)
                {
                    localAddress = localAddress.Substring(0, identityProviderIndex);
                }

                var identityFactoryIndex = localAddress.IndexOf(IdentityFactoryEndpoint, StringComparison.InvariantCultureIgnoreCase);
                if (identityFactoryIndex >= 0)
                {
                    localAddress = localAddress.Substring(0, identityFactoryIndex);
                }

                if (!localAddress.EndsWith("/"))
                {
                    localAddress += "/";
                }

                // The cast through object compiles for any T, but at runtime it succeeds only if
                // the REST client implements IWcfClient<T> for the requested T; otherwise it
                // throws InvalidCastException.
                return (IWcfClient<T>)(object) new RestIdentityProviderClient(new Uri(localAddress));
            }

            var uri = new Uri(baseAddress);

            Binding byteArrayBinding;
            // Only https selects the HTTPS binary binding; every other scheme gets the plain HTTP
            // one.
            if (uri.Scheme == Uri.UriSchemeHttps)
                byteArrayBinding = new BasicHttpsBinaryBinding();
            else
                byteArrayBinding = new BasicHttpBinaryBinding();

            var channelFactory = new System.ServiceModel.ChannelFactory<T>(byteArrayBinding);

            // HMAC verification is on unless the DoNotUseHMAC feature is set. This check reads
            // ConfigurationManager.SystemDomain, while the REST check above reads SystemDomainId.
            if (!FeatureControl.HasFeature(ConfigurationManager.SystemDomain, "Common.Features.DoNotUseHMAC"))
                channelFactory.Endpoint.Behaviors.Add(new HmacVerificationEndpointBehavior());

            var address = baseAddress + '/' + ContractInfo<T>.GetName();
            return new WcfClient<T>(channelFactory.CreateChannel(new EndpointAddress(address)));
        }

        private string ToBaseAddress(string identityKey)
        {
            try
            {
                var clientAddress = Scrambler.Descramble(identityKey).Split('0')[1];
                return ConfigurationManager.GetReader(_domainId).ReadUri("mak://" + clientAddress).ToString();
            }
            catch (Exception ex)
            {
                SysLogBase log = new SysLog(IdentityFactoryEndpoint, _domainId);
                var msg = "Identity Provider address failed.";
                log.AddInformation("IdentityKey", identityKey);
                // The log records the raw key, and the message notes a null or empty key. The
                // error is rethrown as InvalidArgument with the correlation id returned by
                // ReportError, which links the caller's error to the log entry.
                if (identityKey == null)
                {
                    msg += " Nothing to parse.";
                }
                else if (identityKey == string.Empty)
                {
                    msg += " Empty string.";
                }
                var correlationId = log.ReportError(msg, ex);
                throw new CommonException<IdentityFactory>(msg, (int) ErrorId.InvalidArgument, correlationId);
            }
        }

        #endregion Public methods
    }
}
