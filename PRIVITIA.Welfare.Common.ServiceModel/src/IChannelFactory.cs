using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    /// <summary>
    /// Factory for generating communication channels usually accessed through a service client.
    /// This interface allows configuration of communication channels before they are used to perform service operations.
    /// </summary>
    public interface IConfiguredChannelFactory : IChannelFactory
    {
        Binding Binding { get; set; }
        KeyedByTypeCollection<IEndpointBehavior> EndpointBehaviors { get; }
    }

    /// <summary>
    /// Factory for generating communication channels usually accessed through a service client.
    /// </summary>
    public interface IChannelFactory
    {
        TContract CreateChannel<TContract>(string address, IExecutionContext context);
        TContract CreateAuthenticatedChannel<TContract>(string address, IExecutionContext context);
    }
}
