using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Configuration
{
    /// <summary>
    /// The values of one domain and culture, as a tree of configuration items.
    /// </summary>
    public interface IConfigurationRoot
    {
        ConfigurationItem Root { get; }

        int ValueCount { get; }

        bool ContainsKey(string key);

        /// <summary>
        /// Gets the item of the key, or null when the key does not exist.
        /// </summary>
        ConfigurationItem GetConfigurationItem(string key);

        /// <summary>
        /// Drops the cached values of the key filter's prefix, or all cached values when the filter is null.
        /// </summary>
        void Clear(string keyFilter);
    }

    public delegate T ConfigurationCacheReadPrefix<T>(string prefix);

    /// <summary>
    /// Caches one entry per key prefix (the part before the first dot), read on first use.
    /// </summary>
    public interface IConfigurationCache<T>
    {
        T Get(string key, ConfigurationCacheReadPrefix<T> readPrefix);

        void Clear(string keyFilter = null);

        IEnumerable<string> Keys { get; }
    }

    /// <summary>
    /// A value read from a meta xml file; the key may be renumbered when list items are resolved.
    /// </summary>
    public interface IConfigurationFileValue
    {
        string Key { get; set; }
    }
}
