/*
 * Builds WCF client channels from a binding of type TBinding that is prepared once in the
 * constructor. The authentication scheme first adjusts its security settings, and then an
 * IBindingConfigurator may tune or replace it. Each channel request creates a
 * System.ServiceModel.ChannelFactory for the contract. That factory receives the client
 * certificate, the shared endpoint behaviors, a user-context behavior with credentials from the
 * execution context, and an optional security-header behavior, and the per-operation object-graph
 * limit is raised. Each factory is aborted when the channel it produced is closed, so callers only
 * manage the channel.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class ChannelFactory<TBinding> : IConfiguredChannelFactory where TBinding : Binding, new() 
    {
        /// <summary>
        /// Starts with a MaximumFaultMessageSize behavior set to int.MaxValue, and Initialize
        /// copies every entry into each new factory. Because the collection is keyed by type,
        /// adding a second behavior of the same type throws.
        /// </summary>
        public KeyedByTypeCollection<IEndpointBehavior> EndpointBehaviors { get; private set; }
        /// <summary>
        /// Replacing this after construction does not rerun the scheme setup or the configurator on
        /// the new binding.
        /// </summary>
        public Binding Binding { get; set; }

        readonly ChannelFactory _factory = null;
        readonly AuthenticationScheme _authenticationScheme;
        readonly bool _insecureBinding;
        readonly string _certificateThumbprint;
        readonly X509Certificate2 _certificate;
        readonly bool _securityHeader;

        public ChannelFactory()
            : this(AuthenticationScheme.None, false)
        { }

        public ChannelFactory(AuthenticationScheme authenticationScheme)
            : this(authenticationScheme, false)
        { }

        public ChannelFactory(AuthenticationScheme authenticationScheme, bool insecureBinding)
            : this(authenticationScheme, insecureBinding, new InternalBindingConfigurator(), null, null, false)
        { }

        public ChannelFactory(
            AuthenticationScheme authenticationScheme, IBindingConfigurator bindingConfigurator, string certificateThumbprint)
            : this(authenticationScheme, false, bindingConfigurator, certificateThumbprint, null, false)
        { }

        public ChannelFactory(
            AuthenticationScheme authenticationScheme, IBindingConfigurator bindingConfigurator, X509Certificate2 certificate)
            : this(authenticationScheme, false, bindingConfigurator, null, certificate, false)
        { }

        public ChannelFactory(
            AuthenticationScheme authenticationScheme, IBindingConfigurator bindingConfigurator, X509Certificate2 certificate, bool securityHeader)
            : this(authenticationScheme, false, bindingConfigurator, null, certificate, securityHeader)
        { }

        /// <summary>
        /// All public constructors funnel here. The scheme setup runs on a fresh TBinding before
        /// the configurator, and the configurator's return value becomes Binding, so a configurator
        /// may return a different instance.
        /// </summary>
        internal ChannelFactory(
            AuthenticationScheme authenticationScheme, bool insecureBinding, IBindingConfigurator bindingConfigurator,
            string certificateThumbprint, X509Certificate2 certificate, bool securityHeader)
        {
            EndpointBehaviors = new KeyedByTypeCollection<IEndpointBehavior>();
            EndpointBehaviors.Add(new IntranetProfile.MaximumFaultMessageSize(int.MaxValue));
            Binding = new TBinding();

            _authenticationScheme = authenticationScheme;
            _insecureBinding = insecureBinding;
            _certificateThumbprint = certificateThumbprint;
            _certificate = certificate;
            _securityHeader = securityHeader;

            // BasicAuthentication and SspiNegotiate require TBinding to derive from
            // BasicHttpBinding. Other schemes leave the binding's security settings as TBinding
            // created them.
            if (AuthenticationScheme.BasicAuthentication == authenticationScheme)
            {
                SetupBasicAuthentication(Binding);
            }
            else if (AuthenticationScheme.SspiNegotiate == authenticationScheme)
            {
                SetupWindowsAuthentication(Binding);
            }

            Binding = bindingConfigurator.Configure(Binding);
        }

        /// <summary>
        /// With a null context, neither the user-context behavior nor credentials are attached. A
        /// BasicAuthentication or SspiNegotiate channel built that way therefore gets no user name
        /// or password from this method.
        /// </summary>
        private System.ServiceModel.ChannelFactory<TContract> Initialize<TContract>(IExecutionContext context)
        {
            System.ServiceModel.ChannelFactory<TContract> factory = new System.ServiceModel.ChannelFactory<TContract>(Binding);

            // For TrustedTransport, a certificate object takes precedence over a thumbprint. The
            // thumbprint is looked up in the local machine's My store.
            if (_authenticationScheme == AuthenticationScheme.TrustedTransport)
            {
                if (factory.Credentials != null)
                {
                    if (_certificate != null)
                    {
                        factory.Credentials.ClientCertificate.Certificate = _certificate;
                    }
                    else if (!string.IsNullOrEmpty(_certificateThumbprint))
                    {
                        factory.Credentials.ClientCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByThumbprint, _certificateThumbprint);
                    }
                }
            }

            foreach(IEndpointBehavior bhv in EndpointBehaviors)
            {
                factory.Endpoint.Behaviors.Add(bhv);            
            }

            if (context != null)
			{
				factory.Endpoint.Behaviors.Add(new UserContextBehavior(context, _authenticationScheme));
                // Only these two schemes take the user id and password from the context.
                if(_authenticationScheme == AuthenticationScheme.BasicAuthentication || _authenticationScheme == AuthenticationScheme.SspiNegotiate)
                {
                    AddClientCredentials(factory.Endpoint, context);
                }
			}

            if(_securityHeader)
            {
                factory.Endpoint.Behaviors.Add(new SecurityHeaderBehaviour(_certificate));
            }
            // These setups needs to be after listed (used) services to get T knowledge
			foreach (var op in factory.Endpoint.Contract.Operations)
			{
				// Raised to int.MaxValue on each operation that uses the DataContractSerializer;
				// operations without that behavior keep their limit.
				var behavior = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
				if (behavior != null)
				{
					behavior.MaxItemsInObjectGraph = int.MaxValue;
				}
			}
            return factory;
        }

        /// <summary>
        /// Only the channel's Closed handler refers to the factory, so closing the channel aborts
        /// the factory and releases its resources.
        /// </summary>
        private static TContract CreateOwnedChannel<TContract>(System.ServiceModel.ChannelFactory<TContract> factory, string uri)
        {
            TContract channel = factory.CreateChannel(new EndpointAddress(uri));
            ((ICommunicationObject)channel).Closed += (sender, args) => factory.Abort();
            return channel;
        }

        /// <summary>
        /// Example: insecureBinding true gives Security.Mode None, while false gives Transport
        /// (HTTPS); in both cases the transport credential type is Basic.
        /// </summary>
        private void SetupBasicAuthentication(Binding binding)
        {
            BasicHttpBinding basicBinding = binding as BasicHttpBinding;
            if (basicBinding == null) throw new CommonException("Failed AuthenticationScheme.BasicAuthentication: binding is not of type BasicHttpBinding: " + binding.GetType().FullName);

            basicBinding.Security.Mode = _insecureBinding ? BasicHttpSecurityMode.None : BasicHttpSecurityMode.Transport;
            basicBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;            
        }

        /// <summary>
        /// With insecureBinding true, TransportCredentialOnly sends Windows credentials over plain
        /// HTTP without message protection; otherwise Transport requires HTTPS.
        /// </summary>
        private void SetupWindowsAuthentication(Binding binding)
        {
            BasicHttpBinding basicBinding = binding as BasicHttpBinding;
            if (basicBinding == null) throw new CommonException("Failed AuthenticationScheme.SspiNegotiate: binding is not of type BasicHttpBinding: " + binding.GetType().FullName);

            basicBinding.Security.Mode = _insecureBinding ? BasicHttpSecurityMode.TransportCredentialOnly : BasicHttpSecurityMode.Transport;
            basicBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
        }

        /// <summary>
        /// The endpoint's behaviors are keyed by type, so any existing ClientCredentials must be
        /// removed before the context-based one can be added.
        /// </summary>
        private void AddClientCredentials(ServiceEndpoint endpoint, IExecutionContext context)
        {
            ClientCredentials clientCrendentials = endpoint.Behaviors.Find<ClientCredentials>();
            endpoint.Behaviors.Remove(clientCrendentials);
            endpoint.Behaviors.Add(CreateClientCredentials(context));
        }

        /// <summary>
        /// Fills both the user-name and the Windows credential from the same UserId and Password,
        /// so one pair serves both Basic and SspiNegotiate. A null or empty value throws
        /// ArgumentException naming context.
        /// </summary>
        private static IEndpointBehavior CreateClientCredentials(IExecutionContext context)
        {
            var userId = context.Properties["UserId"];
            var password = context.Properties["Password"];
            if (string.IsNullOrEmpty(userId)) throw new System.ArgumentException("UserId is not present in ExecutionContext.Properties", "context");
            if (string.IsNullOrEmpty(password)) throw new System.ArgumentException("Password is not present in ExecutionContext.Properties", "context");
            return
                new ClientCredentials
                {
                    UserName = { UserName = userId, Password = password },
                    Windows = { ClientCredential = new System.Net.NetworkCredential(userId, password) }
                };
        }

        public TContract CreateAuthenticatedChannel<TContract>(string uri, IExecutionContext context)
        {
            return CreateChannel<TContract>(uri, context);
        }

        /// <summary>
        /// Builds the channel the same way as CreateChannel; the context still decides whether the
        /// user-context behavior and credentials are attached.
        /// </summary>
        public TContract CreatePublicChannel<TContract>(string uri, IExecutionContext context)
        {
            System.ServiceModel.ChannelFactory<TContract> factory;
            if (_factory == null)
            {
                factory = Initialize<TContract>(context);
                return CreateOwnedChannel(factory, uri);
            }
            else
            {
                factory = (System.ServiceModel.ChannelFactory<TContract>)_factory;
            }

            return factory.CreateChannel(new EndpointAddress(uri));
        }

        public TContract CreateChannel<TContract>(string uri, IExecutionContext context)
        {
            System.ServiceModel.ChannelFactory<TContract> factory;
            // When no shared factory is held, a new one is built for this contract and handed to
            // the returned channel, which owns it.
            if (_factory == null)
            {
                factory = Initialize<TContract>(context);
                return CreateOwnedChannel(factory, uri);
            }
            else
            {
                factory = (System.ServiceModel.ChannelFactory<TContract>)_factory;
            }

            return factory.CreateChannel(new EndpointAddress(uri));
        }
    }
}
