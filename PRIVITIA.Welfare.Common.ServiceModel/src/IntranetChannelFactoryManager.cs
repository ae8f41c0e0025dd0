/*
 * Channel factories for the intranet profile: the binary-over-HTTP(S) binding with raised quotas
 * and fault size, cached per endpoint and contract by ChannelFactoryManagerBase.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using PRIVITIA.Welfare.Common.ServiceModel.IntranetProfile;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class IntranetChannelFactoryManager : ChannelFactoryManagerBase
    {
        /// <summary>
        /// Returning true lets the base class reuse a factory for the same endpoint and contract
        /// instead of building a new one per call.
        /// </summary>
        protected override bool TryToCacheChannelFactory
        {
            get { return true; }
        }

        protected override System.ServiceModel.ChannelFactory<T> CreateChannelFactory<T>(EndpointAddress address, IEnumerable<IEndpointBehavior> items)
        {
            // Only the https scheme gets the HTTPS binary binding; any other scheme gets the plain
            // HTTP one.
            Binding binding = address.Uri.Scheme == Uri.UriSchemeHttps ? (Binding)new BasicHttpsBinaryBinding() : new BasicHttpBinaryBinding();
            var factory = new System.ServiceModel.ChannelFactory<T>(BindingController.IncreaseQuotas(binding), address);
            // The fault size limit is lifted to int.MaxValue so that large fault messages are read
            // rather than rejected.
            factory.Endpoint.Behaviors.Add(new MaximumFaultMessageSize(int.MaxValue));
            // A null behavior list adds nothing. The added behaviors come after
            // MaximumFaultMessageSize in the endpoint's collection.
            foreach (IEndpointBehavior item in items ?? new IEndpointBehavior[0])
            {
                factory.Endpoint.Behaviors.Add(item);
            }
            return factory;
        }
    }
}
