using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.DataEncoding;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.ServiceModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace WE.Api.Common.Extensions
{
    /// <summary>Extensions for authorization context.</summary>
    public static class AuthorizationContextExtensions
    {
        /// <summary>Serializes the specified authorization context to JSON.</summary>
        /// <param name="authorizationContext">The authorization context.</param>
        /// <returns></returns>
        public static string AsString(this IDictionary<string, string> authorizationContext)
        {
            authorizationContext = authorizationContext ?? new Dictionary<string, string>();
            return JsonConvert.SerializeObject(authorizationContext);
        }

        /// <summary>Deserializes the specified JSON into an authorization context represented as a dictionary.</summary>
        /// <param name="authorizationContext">The JSON.</param>
        /// <returns></returns>
        public static IDictionary<string, string> AsDictionary(this string authorizationContext)
        {
            // Assert: json can be null or an empty JSON

            // Consider empty as a valid authorization context

            if (string.IsNullOrWhiteSpace(authorizationContext))
            {
                return new Dictionary<string, string>();
            }

            try
            {
                // Suppress null dictionary
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(authorizationContext) ?? new Dictionary<string, string>();
            }
            catch (Exception e)
            {
                var log = GetLog();

                log.AddInformation("AuthorizationContext", authorizationContext);
                log.ReportWarning("Failed to deserialize the authorization context.", e);
            }

            return new Dictionary<string, string>();
        }

        /// <summary>Gets the authorized value of specified key. Returns null if the key doesn't exist.</summary>
        /// <param name="authorizationContext">The authorization context.</param>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public static string GetValue(this string authorizationContext, string key, string defaultValue = null)
        {
            var dictionary = AsDictionary(authorizationContext);
            return dictionary.GetValue(key, defaultValue);
        }

        /// <summary>Gets the authorized value of specified key as <see cref="int?" />.</summary>
        /// <param name="authorizationContext">The authorization context.</param>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        public static int? GetValueAsNullableInt(this string authorizationContext, string key, int? defaultValue = null)
        {
            var value = GetValue(authorizationContext, key);
            if (value == null)
            {
                return defaultValue;
            }

            if (!int.TryParse(value, out var intKey))
            {
                return defaultValue;
            }

            return intKey;
        }

        /// <summary>Gets all values for specified key.</summary>
        /// <param name="authorizationContext">The authorization context.</param>
        /// <param name="key">The key.</param>
        public static IEnumerable<string> GetValues(this string authorizationContext, string key)
        {
            var value = GetValue(authorizationContext, key);
            return CommaSeparatedValuesEncoding.Decode(value);
        }

        /// <summary>Sets a new authorized value to this instance for specified key.</summary>
        /// <param name="authorizationContext">The authorization context.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static string SetValue(this string authorizationContext, string key, string value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return authorizationContext;
            }

            var dictionary = AsDictionary(authorizationContext);
            dictionary[key] = value;

            return dictionary.AsString();
        }

        /// <summary>Sets a new authorized values to this instance for specified key.</summary>
        /// <param name="authorizationContext">The authorization context.</param>
        /// <param name="key">The key.</param>
        /// <param name="values">The values.</param>
        public static string SetValues(this string authorizationContext, string key, IEnumerable<string> values)
        {
            if (string.IsNullOrEmpty(key))
            {
                return authorizationContext;
            }

            var dictionary = AsDictionary(authorizationContext);
            dictionary[key] = CommaSeparatedValuesEncoding.Encode(values);

            return dictionary.AsString();
        }

        private static ISysLogBase GetLog()
        {
            ExecutionContextLocator.TryGetExecutionContext(out var context);
            context = context ?? new ExecutionContext(ConfigurationManager.SystemDomain);
            return new SysLog(ConfigurationManager.ApplicationKey, context);
        }
    }
}
