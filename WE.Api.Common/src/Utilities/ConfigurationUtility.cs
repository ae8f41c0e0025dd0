/*
 * Reads per-domain configuration values under a fixed base key. GetKey joins the base key, an
 * optional runtime-context segment and the setting name. Each getter asks ConfigurationManager's
 * reader for the given domain and returns the caller's default when the lookup fails. The
 * HasFeature overloads reduce their argument to a domain id and ask FeatureControl.
 */
using System;
using System.Text;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;

namespace WE.Api.Common.Utilities
{
    public class ConfigurationUtility
    {
        private readonly string _baseConfigurationKey;

        public ConfigurationUtility(string baseConfigurationKey)
        {
            // The base key prefixes every lookup, so an empty one is rejected when the object is
            // built.
            if (string.IsNullOrEmpty(baseConfigurationKey))
            {
                throw new ArgumentException("The base configuration key cannot be null or empty.", "baseConfigurationKey");
            }

            _baseConfigurationKey = baseConfigurationKey;
        }

        public IConfigurationItem Get(string domainId, string configuration, IConfigurationItem defaultValue = null)
        {
            return Get(domainId, configuration, null, defaultValue);
        }

        public IConfigurationItem Get(
            string domainId,
            string configuration,
            RuntimeContext runtimeContext,
            IConfigurationItem defaultValue = null)
        {
            string key = GetKey(configuration, runtimeContext);

            ConfigurationItem item;

            // The found item is returned as is; defaultValue, which may be null, is returned only
            // when TryGetItem fails.
            if (!ConfigurationManager.GetReader(domainId).TryGetItem(key, out item))
            {
                return defaultValue;
            }
            else
            {
                return item;
            }
        }

        public bool GetBool(string domainId, string configuration, bool defaultValue = false)
        {
            return GetBool(domainId, configuration, null, defaultValue);
        }

        public bool GetBool(
            string domainId,
            string configuration,
            RuntimeContext runtimeContext,
            bool defaultValue = false)
        {
            string key = GetKey(configuration, runtimeContext);

            bool result;

            if (!ConfigurationManager.GetReader(domainId).TryGetBool(key, out result))
            {
                return defaultValue;
            }
            else
            {
                return result;
            }
        }

        public string GetKey(string configuration, PRIVITIA.Welfare.Common.Configuration.RuntimeContext runtimeContext = null)
        {
            return GetKey(_baseConfigurationKey, configuration, runtimeContext);
        }

        public static string GetKey(
            string baseConfigurationKey,
            string configuration,
            RuntimeContext runtimeContext = null)
        {
            // Example: base "Api.X", a context named "Ctx" and configuration "Timeout" give
            // "Api.X.RuntimeContext." + SafeKey("Ctx") + ".Timeout"; with no context the result is
            // "Api.X.Timeout".
            var builder = new StringBuilder(baseConfigurationKey);

            if (runtimeContext != null)
            {
                builder.Append(".RuntimeContext.");
                builder.Append(ConfigurationItem.SafeKey(runtimeContext.Name));
            }

            // An empty configuration returns the prefix alone, with no trailing dot.
            if (string.IsNullOrEmpty(configuration))
            {
                return builder.ToString();
            }

            builder.Append(".");
            builder.Append(configuration);
            return builder.ToString();
        }

        public string GetString(IConfigurationDomain domain, string configuration, string defaultValue = "")
        {
            // Reads domain.DomainId, so domain must not be null.
            return GetString(domain.DomainId, configuration, defaultValue);
        }

        public string GetString(string domainId, string configuration, string defaultValue = "")
        {
            // GetString never adds a runtime-context segment, unlike Get and GetBool.
            string key = GetKey(configuration);

            string result;

            if (!ConfigurationManager.GetReader(domainId).TryGetString(key, out result))
            {
                return defaultValue;
            }
            else
            {
                return result;
            }
        }

        public static bool HasFeature(IConfigurationDomain domain, string featureId)
        {
            return FeatureControl.HasFeature(domain.DomainId, featureId);
        }

        public static bool HasFeature(IExecutionContext context, string featureId)
        {
            // Only context is checked; its CurrentDomain is passed on to the IConfigurationDomain
            // overload.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            return HasFeature(context.CurrentDomain, featureId);
        }

        public static bool HasFeature(string domainId, string featureId)
        {
            return FeatureControl.HasFeature(domainId, featureId);
        }
    }
}
