using System.Collections.Generic;

namespace WE.Api.Common.Extensions
{
    /// <summary>Extension methods for <see cref="IDictionary{TKey, TValue}"/>.</summary>
    public static class DictionaryExtensions
    {
        /// <summary>Gets the value of the specified key, or the default value when the key doesn't exist.</summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, TValue defaultValue = default(TValue))
        {
            return source != null && key != null && source.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }
}
