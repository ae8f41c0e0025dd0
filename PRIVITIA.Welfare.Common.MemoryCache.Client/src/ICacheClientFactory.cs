/*
 * Makes a cache client that works over the given TCP connection.
 */
namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  public interface ICacheClientFactory
  {
    ICacheClientSimple Create(TcpConnection connection);
  }
}
