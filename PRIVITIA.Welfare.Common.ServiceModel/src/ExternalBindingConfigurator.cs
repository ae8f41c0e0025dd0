/*
 * Pass-through configurator that returns the binding unchanged, keeping its default quotas and
 * timeouts.
 */
using System.ServiceModel.Channels;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
	public class ExternalBindingConfigurator : IBindingConfigurator
	{
		public Binding Configure(Binding binding)
		{
			return binding;
		}
	}
}
