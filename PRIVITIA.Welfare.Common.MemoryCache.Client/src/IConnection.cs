/*
 * A stream that a connection manager hands out and takes back.
 */
using System.IO;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  public interface IConnection
  {
    int ManagerId { get; }

    Stream Stream { get; }
  }
}
