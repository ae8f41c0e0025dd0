namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  public enum CacheWrapType
  {
    Default,
    Global,
    Local,
    HttpCache,
    MemoryCache,
    /// <summary>
    /// Same value as Local (the name 027 uses).
    /// </summary>
    LocalCache = Local
  }
}
