/*
 * Base class for the preset factories. Subclasses hand a configured ChannelFactory to the
 * constructor, and channel calls, Binding and EndpointBehaviors are all forwarded to that one
 * instance. Changes made through Binding or EndpointBehaviors affect channels created afterwards.
 * Setting Binding replaces the binding without rerunning the scheme setup.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public abstract class ConfiguredChannelFactory<TBinding> : IConfiguredChannelFactory
        where TBinding : Binding, new()
    {
        readonly ChannelFactory<TBinding> _channelFactory;

        protected ConfiguredChannelFactory(
            ChannelFactory<TBinding> channelFactory)
        {
            _channelFactory = channelFactory;
        }

        public TContract CreateChannel<TContract>(string address, IExecutionContext context)
        {
            return _channelFactory.CreateChannel<TContract>(address, context);
        }

        public TContract CreateAuthenticatedChannel<TContract>(string address, IExecutionContext context)
        {
            return _channelFactory.CreateAuthenticatedChannel<TContract>(address, context);
        }

		public Binding Binding
		{
			get
			{
				return _channelFactory.Binding;
			}
			set
			{
				_channelFactory.Binding = value;
			}
		}

		public KeyedByTypeCollection<IEndpointBehavior> EndpointBehaviors
		{
			get
			{
				return _channelFactory.EndpointBehaviors;
			}
		}
	}
}
