/*
 * Channel factory preset that applies the authentication scheme with a secure binding and leaves
 * quotas and timeouts at the binding's defaults.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class ExternalChannelFactory<TBinding> : ConfiguredChannelFactory<TBinding> where TBinding : Binding, new()
    {
        public ExternalChannelFactory(AuthenticationScheme authenticationScheme)
            : base(new ChannelFactory<TBinding>(authenticationScheme, false, new ExternalBindingConfigurator(), null, null, false))
        {
        }
    }
}
