namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  public abstract class ConnectionManagerBase
  {
    private static int _nextManagerId;

    /// <summary>
    /// Unique id for this connection manager
    /// </summary>
    public int Id { get; private set; }

    /// <summary>
    /// Initializes a new instance of the ConnectionManagerBase class.
    /// </summary>
    protected ConnectionManagerBase()
    {
      Id = System.Threading.Interlocked.Increment(ref _nextManagerId) - 1;
    }
  }
}
