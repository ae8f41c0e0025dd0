/*
 * An endpoint behavior that sets the largest fault message a client will read to the size given
 * when the behavior is built. Only the client side is changed, so on a service endpoint it does
 * nothing.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.IntranetProfile
{
	public class MaximumFaultMessageSize : System.ServiceModel.Description.IEndpointBehavior
	{
		private readonly int _messageSize;

		public MaximumFaultMessageSize(int size)
		{
			_messageSize = size;
		}

		public void AddBindingParameters(System.ServiceModel.Description.ServiceEndpoint endpoint,
			System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyClientBehavior(System.ServiceModel.Description.ServiceEndpoint endpoint,
			System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
		{
			// A null client runtime is skipped rather than causing an exception.
			if (clientRuntime != null)
			{
				clientRuntime.MaxFaultSize = _messageSize;
			}
		}

		public void ApplyDispatchBehavior(System.ServiceModel.Description.ServiceEndpoint endpoint,
			System.ServiceModel.Dispatcher.EndpointDispatcher endpointDispatcher)
		{
		}

		public void Validate(System.ServiceModel.Description.ServiceEndpoint endpoint)
		{
		}
	}
}
