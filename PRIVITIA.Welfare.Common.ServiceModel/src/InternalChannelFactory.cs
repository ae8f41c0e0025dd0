/*
 * Channel factory presets that differ only in their configurator: InternalChannelFactory raises
 * quotas, while InternalLongRunningChannelFactory raises both quotas and timeouts. Both pass the
 * scheme and the insecureBinding flag through unchanged and add no certificate or security header.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class InternalChannelFactory<TBinding> : ConfiguredChannelFactory<TBinding> where TBinding : Binding, new()
    {
        /// <summary>
        /// Defaults to a secure binding; passing insecureBinding true allows plain HTTP with
        /// BasicAuthentication or SspiNegotiate.
        /// </summary>
        public InternalChannelFactory(AuthenticationScheme authenticationScheme)
            : this(authenticationScheme, false)
        { }

        public InternalChannelFactory(AuthenticationScheme authenticationScheme, bool insecureBinding)
            :
            base(new ChannelFactory<TBinding>(authenticationScheme, insecureBinding, new InternalBindingConfigurator(), null, null, false))
        {
        }
    }

    public class InternalLongRunningChannelFactory<TBinding> : ConfiguredChannelFactory<TBinding> where TBinding : Binding, new()
    {
        /// <summary>
        /// Defaults to AuthenticationScheme.None, so no security setup is applied before the
        /// configurator runs.
        /// </summary>
        public InternalLongRunningChannelFactory()
            : this(AuthenticationScheme.None)
        { }

        public InternalLongRunningChannelFactory(AuthenticationScheme authenticationScheme)
            : this(authenticationScheme, false)
        { }

		public InternalLongRunningChannelFactory(AuthenticationScheme authenticationScheme, bool insecureBinding)
            :
            base(new ChannelFactory<TBinding>(authenticationScheme, insecureBinding, new InternalLongRunningBindingConfigurator(), null, null, false))
        {
        }
    }
}
