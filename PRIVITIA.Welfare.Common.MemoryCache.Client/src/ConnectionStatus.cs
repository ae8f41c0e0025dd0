namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  /// <summary>
  /// Outcome of IConnectionManager.TakeConnection.
  /// </summary>
  public enum ConnectionStatus
  {
    /// <summary>A connected connection was handed out.</summary>
    Connection,
    /// <summary>The host is reconnecting in the background; try another host.</summary>
    AsyncReconnect,
    /// <summary>Connecting to the host failed.</summary>
    ConnectFail,
    /// <summary>The host failed recently and its retry interval has not passed.</summary>
    Unavailable
  }
}
