using System;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  /// <summary>
  /// Represents a error connecting to the MemoryCacheProtocol protocol memory cache system
  /// </summary>
  [global::System.Serializable]
  public class ConnectionException : MemoryCacheException
  {
    public ConnectionException(Exception innerException)
      : base(innerException.Message, innerException) { }
  }
}
