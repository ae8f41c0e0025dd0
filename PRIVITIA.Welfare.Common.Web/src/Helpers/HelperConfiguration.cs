/*
 * Supplies web-helper settings from a configuration reader, by default the system domain's reader.
 * Most keys embed the current security runtime context, so one configuration can hold different
 * values for each context. Nothing is cached: each property read asks the reader again.
 */
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Security;
using System;

namespace PRIVITIA.Welfare.Common.Web.Helpers
{
    public class HelperConfiguration : IHelperConfiguration
    {
        private readonly IConfigurationReader2 _reader;

        public HelperConfiguration() : this(ConfigurationManager.SystemDomain.GetReader())
        {
        }

        public HelperConfiguration(IConfigurationReader2 reader)
        {
            _reader = reader ?? throw new ArgumentNullException("reader");
        }

        public string ClientCertificateHeader
        {
            get
            {
                var runtimeContext = SecurityRuntimeContext.GetCurrent();

                var key = string.Format("Common.Web.RuntimeContext.{0}.ClientCertificateHeader", runtimeContext);
                string result;
                _reader.TryGetString(key, out result);

                // An absent value and an empty value both fall back to the default header name.
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                return "X-SSL-Certificate";
            }
        }

        public bool UrlDecodeClientCertificate
        {
            get
            {
                var runtimeContext = SecurityRuntimeContext.GetCurrent();

                var key = string.Format("Common.Web.RuntimeContext.{0}.UrlDecodeClientCertificate", runtimeContext);
                bool result;
                // False unless the key exists and holds true.
                return _reader.TryGetBool(key, out result) && result;
            }
        }

        public string PreferredUriScheme
        {
            get
            {
                string result;
                _reader.TryGetString("Common.Web.PreferredURIScheme", out result);
                // No default is applied here, so the caller gets whatever the reader left in the
                // out value.
                return result;
            }
        }
        
        public bool UseLoadBalancerHeaders
        {
            get
            {
                var runtimeContext = SecurityRuntimeContext.GetCurrent();

                bool result;
                // A context-specific value wins even when it is false, so context false with
                // global true yields false. The global key is read only when the context key is
                // missing, and if both are missing the result is false.
                if (_reader.TryGetBool(string.Format("Common.Web.RuntimeContext.{0}.UseLoadBalancerHeaders", runtimeContext), out result))
                {
                    return result;
                }
                
                return _reader.TryGetBool("Common.Web.UseLoadBalancerHeaders", out result) && result;
            }
        }
    }
}
