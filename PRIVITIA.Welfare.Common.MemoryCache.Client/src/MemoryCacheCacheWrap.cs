using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  public class MemoryCacheCacheWrap : GlobalCacheWrapBase, ICache2
  {
    private static readonly object CacheLock = new object();
    private static DateTime _configExpires = DateTime.MinValue;
    private static bool _registeredMetaEvent = false;

    private static CacheConfiguration _currentCacheConfiguration;
    private static ICacheClientSimple _currentCacheClient;

    private readonly ICacheClientSimple _cacheClient;

    public MemoryCacheCacheWrap(ICacheClientSimple cacheClient = null)
      :this(cacheClient, ConfigurationManager.Instance)
    {
    }
    public MemoryCacheCacheWrap(ICacheClientSimple cacheClient, IConfigurationManager configurationManager = null) : base(configurationManager)
    {
      _cacheClient = cacheClient;
      if (_cacheClient == null)
      {
        lock (CacheLock)
        {
          if (_currentCacheClient == null || _configExpires < DateTime.UtcNow)
          {
            ReloadConfiguration(null, null);
          }

          _cacheClient = _currentCacheClient;
        }
      }
    }

    private static void ReloadConfiguration(object sender, EventArgs e)
    {
      lock (CacheLock)
      {
        if (!_registeredMetaEvent)
        {
          ConfigurationManager.Instance.ResetCache += ReloadConfiguration;
          _registeredMetaEvent = true;
        }

        var configurationSerializer = new ConfigurationSerializer2(ConfigurationManager.Instance, ConfigurationManager.SystemDomainId);
        var newConfiguration = configurationSerializer.Deserialize<CacheConfiguration>("Common.Services.MemoryCache");

        if (_currentCacheClient == null || !newConfiguration.Equals(_currentCacheConfiguration))
        {
          _currentCacheClient = new TextClientSimple(newConfiguration);
          _currentCacheConfiguration = newConfiguration;
        }

        _configExpires = DateTime.UtcNow.AddMinutes(30);
      }
    }

    public TimeSpan DefaultExpiration { get { return DefaultSlidingExpiration; } }

    /// <summary>
    /// Gets a value from the cache
    /// </summary>
    /// <returns>The cached value. Returns null if item does not exist.</returns>
    public object Get(string key)
    {
      return _cacheClient.GetObject(GetKeyWithPrefix(key));
    }

    /// <summary>
    /// Sets a value into the cache
    /// </summary>
    /// <param name="key">Cache item Key.</param>
    /// <param name="value">Cache item value.</param>
    /// <param name="slidingExpiration">Expiration for the item.</param>
    /// <remarks>
    /// This will always store the item, regardless of what was there before.
    /// </remarks>
    public void Set(string key, object value, TimeSpan slidingExpiration)
    {
      _cacheClient.SetObject(GetKeyWithPrefix(key), value, (int)slidingExpiration.TotalSeconds);
    }

    public void Set(IEnumerable<KeyValuePair<string, object>> values, TimeSpan slidingExpiration)
    {
      _cacheClient.SetObjects(values.Select(kv => new KeyValuePair<string, object>(GetKeyWithPrefix(kv.Key), kv.Value)), (int)slidingExpiration.TotalSeconds);
    }

    /// <summary>
    /// Stores a value into the cache only when the item does not already exist.
    /// </summary>
    /// <param name="key">Cache item Key.</param>
    /// <param name="value">Cache item value.</param>
    /// <param name="slidingExpiration">Expiration for the item, will set if the item does not exist.</param>
    /// <returns>True when the item is added, false if the key already had a value.</returns>
    public bool Add(string key, object value, TimeSpan slidingExpiration)
    {
      return _cacheClient.AddObject(GetKeyWithPrefix(key), value, (int)slidingExpiration.TotalSeconds);
    }

    /// <summary>
    /// Gets a value and removes from the cache
    /// </summary>
    /// <returns>The cached value. Returns null if item does not exist.</returns>
    public object Pop(string key)
    {
      return _cacheClient.PopObject(GetKeyWithPrefix(key));
    }

    /// <summary>
    /// Gets a value and token (for use with compare and swap operations)
    /// </summary>
    public object Get(string key, out object token)
    {
      long cas;
      var value = _cacheClient.GetsObject(GetKeyWithPrefix(key), out cas);
      token = cas;
      return value;
    }

    /// <summary>
    /// Sets a value into cache if the key and token match (prevents concurrency issues)
    /// </summary>
    public bool Set(string key, object value, TimeSpan slidingExpiration, object token)
    {
      return _cacheClient.CasObject(GetKeyWithPrefix(key), value, (long)token, (int)slidingExpiration.TotalSeconds);
    }

    /// <summary>
    /// Deletes a cache item.
    /// </summary>
    /// <param name="key">Cache item Key.</param>
    public void Delete(string key)
    {
      _cacheClient.Delete(GetKeyWithPrefix(key));
    }
  }
}
