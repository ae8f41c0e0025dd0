using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  public class CacheWrap : GlobalCacheWrapBase, ICache2
  {
    private const string MemoryCacheFeatureId = "System_MemoryCache";

    private readonly string _safeDomainId;

    private readonly IConfigurationManager _configurationManager;

    public ICache2 Cache { get; private set; }

    public CacheWrapType Type { get; private set; }

    #region Constructors

    internal CacheWrap(ICache2 cache, string domainId, bool allowSystemDomain = false, IConfigurationManager configurationManager = null)
      :this(domainId, allowSystemDomain, CacheWrapType.Default, configurationManager)
    {
      Cache = cache;
    }

    /// <summary>
    /// Constructor for cache wrap
    /// </summary>
    /// <param name="domainId">domainId must have a value. It is appended to every cache key.</param>
    /// <param name="allowSystemDomain">Allow the system domain to be used. This should only be used with extreme caution since it impacts all tenant domains. By default an error is thrown.</param>
    public CacheWrap(string domainId, bool allowSystemDomain = false, CacheWrapType type = CacheWrapType.Default, IConfigurationManager configurationManager = null) : base(configurationManager ?? Common.Configuration.ConfigurationManager.Instance)
    {
      _configurationManager = configurationManager ?? Common.Configuration.ConfigurationManager.Instance;

      if (string.IsNullOrEmpty(domainId))
      {
        throw new ArgumentOutOfRangeException("domainId", domainId,
          "An empty domainId is not allowed!");
      }

      if (!allowSystemDomain && domainId == _configurationManager.SystemDomain.DomainId)
      {
        throw new ArgumentOutOfRangeException("domainId", "SystemDomain is only allowed when it is explicitly stated!");
      }

      _safeDomainId = PRIVITIA.Welfare.Common.MemoryCache.Key.Safe(domainId);
      Type = SelectType(type);
      Cache = CreateCache();
    }

    private ICache2 CreateCache()
    {
      try
      {
        if (Type == CacheWrapType.MemoryCache)
        {
          return new MemoryCacheCacheWrap(null, configurationManager: _configurationManager);
        }
      }
      catch (Exception e)
      {
        SysLogBase syslog = new SysLog("CacheWrap", _safeDomainId);
        syslog.AddInformation("ApplicationKey", _configurationManager.ApplicationKey);
        syslog.AddInformation("ApplicationDirectory", _configurationManager.ApplicationDirectory);
        syslog.AddInformation("MetaServiceUri", _configurationManager.MetaServiceUri?.ToString());
        syslog.AddInformation("MetaServiceLocal", _configurationManager.MetaServiceLocal?.ToString());
        syslog.ReportWarning(string.Format("Failed to create MemoryCache wrap due to: {0}", e.Message), e);

        Type = CacheWrapType.HttpCache;
      }

      if (Type == CacheWrapType.HttpCache)
      {
        return new HttpCacheWrap();
      }
      throw new ArgumentException(string.Format("Unsupported CacheWrapType {0}", Type));
    }

    private CacheWrapType SelectType(CacheWrapType type)
    {
      if (type == CacheWrapType.Default)
      {
        type = CacheWrapType.Global;
      }

      if (type == CacheWrapType.Local)
      {
        type = CacheWrapType.HttpCache;
      }

      if (type == CacheWrapType.Global)
      {
        string systemDomainId = _configurationManager.SystemDomain.DomainId;
        if (FeatureControl.HasFeature(_configurationManager.GetReader(systemDomainId), systemDomainId, MemoryCacheFeatureId))
        {
          type = CacheWrapType.MemoryCache;
        }
        else
        {
          type = CacheWrapType.HttpCache;
        }
      }

      return type;
    }

    #endregion

    public TimeSpan DefaultExpiration { get { return DefaultSlidingExpiration; } }
    
    /// <summary>
    /// Gets a value from the cache
    /// </summary>
    /// <returns>The cached value. Returns null if item does not exist.</returns>
    public object Get(string key)
    {
      return Cache.Get(GetCacheKey(key));
    }

    /// <summary>
    /// Sets a value into the cache
    /// </summary>
    /// <param name="key">Cache item Key.</param>
    /// <param name="value">Cache item value.</param>
    /// <param name="slidingExpiration">Expiration for the item.</param>
    /// <remarks>
    /// This will always store the item, regardless of what was there before.
    /// Keys cannot contain any spaces.
    /// </remarks>
    public void Set(string key, object value, TimeSpan slidingExpiration)
    {
      Cache.Set(GetCacheKey(key), value, slidingExpiration);
    }

    public void Set(IEnumerable<KeyValuePair<string, object>> values, TimeSpan slidingExpiration)
    {
      Cache.Set(values.Select(kv => new KeyValuePair<string, object>(GetCacheKey(kv.Key), kv.Value)), slidingExpiration);
    }

    /// <summary>
    /// Stores a value into the cache only when the item does not already exist.
    /// </summary>
    /// <param name="key">Cache item Key.</param>
    /// <param name="value">Cache item value.</param>
    /// <param name="slidingExpiration">Expiration for the item, will set if the item does not exist.</param>
    /// <returns>True when the item is added, false if the key already had a value.</returns>
    /// <remarks>
    /// Keys cannot contain any spaces.
    /// </remarks>
    public bool Add(string key, object value, TimeSpan slidingExpiration)
    {
      return Cache.Add(GetCacheKey(key), value, slidingExpiration);
    }

    /// <summary>
    /// Gets a value and removes from the cache
    /// </summary>
    /// <returns>The cached value. Returns null if item does not exist.</returns>
    public object Pop(string key)
    {
      return Cache.Pop(GetCacheKey(key));
    }

    /// <summary>
    /// Gets a value and token (for use with compare and swap operations)
    /// </summary>
    public object Get(string key, out object token)
    {
      return Cache.Get(GetCacheKey(key), out token);
    }

    /// <summary>
    /// Sets a value into cache if the key and token match (prevents concurrency issues)
    /// </summary>
    public bool Set(string key, object value, TimeSpan slidingExpiration, object token)
    {
      return Cache.Set(GetCacheKey(key), value, slidingExpiration, token);
    }

    /// <summary>
    /// Deletes a cache item.
    /// </summary>
    /// <param name="key">Cache item Key.</param>
    public void Delete(string key)
    {
      Cache.Delete(GetCacheKey(key));
    }

    /// <summary>
    /// Since the cache is global we need to append the domain id to the cache key.
    /// This method appends the ID to any cache keys.
    /// Leading and trailing spaces are also trimmed off from the key.
    /// </summary>
    private string GetCacheKey(string key)
    {
      var cacheKey = (key ?? "").Trim();
      if (StringUtil.Contains(cacheKey, ' '))
      {
        throw new Exception("Key containing spaces not allowed. key = '" + key + "'");
      }
      return cacheKey + '_' + _safeDomainId;
    }
  }
}
