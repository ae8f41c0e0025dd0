/*
 * Configurator that raises quotas and timeouts through BindingController and then overrides
 * whichever of the four binding timeouts the caller supplied. SetQuotas and SetTimeouts are
 * virtual, so a subclass can change either step while Configure keeps the quota-then-timeout
 * order.
 */
using System;
using System.ServiceModel.Channels;
using PRIVITIA.Welfare.Common.ServiceModel.IntranetProfile;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class InternalExtendableBindingConfigurator : IBindingConfigurator
    {
        /// <summary>
        /// A null value keeps the timeout that BindingController.IncreaseTimeout left on the
        /// binding.
        /// </summary>
        readonly TimeSpan? _openTimeout;
        readonly TimeSpan? _sendTimeout;
        readonly TimeSpan? _receiveTimeout;
        readonly TimeSpan? _closeTimeout;

        public InternalExtendableBindingConfigurator()
            : this(null, null, null, null)
        { }

        public InternalExtendableBindingConfigurator(TimeSpan? sendTimeout) 
            :this(null, sendTimeout, null, null)
        { }

        public InternalExtendableBindingConfigurator(TimeSpan? sendTimeout, TimeSpan? receiveTimeout)
            :this(null, sendTimeout, receiveTimeout, null)
        { }

        public InternalExtendableBindingConfigurator(TimeSpan? openTimeout, TimeSpan? sendTimeout, TimeSpan? receiveTimeout, TimeSpan? closeTimeout)
        {
            _openTimeout = openTimeout;
            _sendTimeout = sendTimeout;
            _receiveTimeout = receiveTimeout;
            _closeTimeout = closeTimeout;
        }

        public virtual Binding Configure(Binding binding)
        {
            if (binding == null)
            {
                throw new ArgumentNullException("binding");
            }

            // SetTimeouts works on whatever binding SetQuotas returned.
            binding = SetQuotas(binding);

            binding = SetTimeouts(binding);

            return binding;
        }

        protected virtual Binding SetQuotas(Binding binding)
        {
            return BindingController.IncreaseQuotas(binding);
        }

        protected virtual Binding SetTimeouts(Binding binding)
        {
            binding = BindingController.IncreaseTimeout(binding);

            // Example: when built with only a five-minute sendTimeout, SendTimeout becomes five
            // minutes, while the open, receive and close timeouts keep the values IncreaseTimeout
            // set.
            binding.OpenTimeout = _openTimeout ?? binding.OpenTimeout;
            binding.SendTimeout = _sendTimeout ?? binding.SendTimeout;
            binding.ReceiveTimeout = _receiveTimeout ?? binding.ReceiveTimeout;
            binding.CloseTimeout = _closeTimeout ?? binding.CloseTimeout;

            return binding;
        }
    }
}
