/*
 * Chooses a cache host for a key while skipping excluded hosts, and lends connections to hosts. A
 * taken connection goes back through ReturnConnection, or through FailConnection together with its
 * exception.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
  public interface IConnectionManager : IDisposable
  {
    int ConnectionHostCount { get; }

    IEnumerable<string> ConnectionHosts { get; }

    string SelectHost(string key, List<string> excludeHosts);

    IConnection TakeConnection(string host, out ConnectionStatus status);

    void ReturnConnection(IConnection connection);

    void FailConnection(IConnection connection, Exception ex);
  }
}
