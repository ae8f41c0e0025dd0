/*
 * Two configurators: one raises the binding's quotas through BindingController, and the other
 * raises quotas and then timeouts, using whatever binding each step returns.
 */
using System.ServiceModel.Channels;
using PRIVITIA.Welfare.Common.ServiceModel.IntranetProfile;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class InternalBindingConfigurator : IBindingConfigurator
    {
        public Binding Configure(Binding binding)
        {
            return BindingController.IncreaseQuotas(binding);
        }
    }

	public class InternalLongRunningBindingConfigurator : IBindingConfigurator
	{
		public Binding Configure(Binding binding)
		{
            binding = BindingController.IncreaseQuotas(binding);
			return BindingController.IncreaseTimeout(binding);
		}
	}
}
