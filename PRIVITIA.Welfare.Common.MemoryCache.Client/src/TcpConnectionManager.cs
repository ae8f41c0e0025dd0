/*
 * Keeps one TCP connection per cache host and lends it to one caller at a time, using the
 * connection list as both lock and monitor. SelectHost hashes a key over the hosts that are
 * available and not excluded. TakeConnection then blocks until that host's connection is free and
 * either hands it out or reports why not, sometimes starting a background reconnect. Callers must
 * give each taken connection back through ReturnConnection or FailConnection; that clears Busy and
 * wakes every waiting thread. Hosts come from the constructor or, when none are given, from the
 * cache networks matching the environment host's roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
    public class TcpConnectionManager : ConnectionManagerBase, IConnectionManager, IDisposable
    {
        /// <summary>
        /// Supplies the port, the retry interval and the network host lists used when no hosts are
        /// passed in.
        /// </summary>
        private readonly CacheConfiguration _cacheConfiguration;
        /// <summary>
        /// One entry per host; also the object locked and waited on by every method that reads or
        /// changes Busy state.
        /// </summary>
        private readonly List<TcpConnection> _connections;
        private readonly IConfigurationManager _configurationManager;

        public TcpConnectionManager(CacheConfiguration cacheConfiguration, IEnumerable<string> hosts, bool fallbackToLocalhost, IConfigurationManager configurationManager = null)
        {
            _cacheConfiguration = cacheConfiguration;
            _connections = new List<TcpConnection>();
            _configurationManager = configurationManager ?? ConfigurationManager.Instance;

            // Each host gets a connection on the configured port; hosts must not be null, but an
            // empty sequence falls back to configuration.
            IntializeConnections(hosts.Select(h => new TcpConnection(Id, h, _cacheConfiguration.Port, _cacheConfiguration.ClientRetryInterval)), fallbackToLocalhost);
        }

        /// <summary>
        /// Takes ready-made connections; null or empty makes the host list come from configuration
        /// instead.
        /// </summary>
        public TcpConnectionManager(CacheConfiguration cacheConfiguration, bool fallbackToLocalhost, IEnumerable<TcpConnection> connections = null, IConfigurationManager configurationManager = null)
        {
            _cacheConfiguration = cacheConfiguration;
            _connections = new List<TcpConnection>();
            _configurationManager = configurationManager ?? ConfigurationManager.Instance;
            IntializeConnections(connections, fallbackToLocalhost);
        }

        public IEnumerable<string> ConnectionHosts
        {
            get
            {
                var res = new List<string>();
                lock (_connections)
                {
                    res.AddRange(_connections.Select(c => c.Host));
                }
                return res;
            }
        }

        public int ConnectionHostCount
        {
            get { return _connections.Count; }
        }

        /// <summary>
        /// Fills the list from the given connections, then from configured endpoints if still
        /// empty, and throws if both give nothing.
        /// </summary>
        private void IntializeConnections(IEnumerable<TcpConnection> connections, bool fallbackToLocalhost)
        {
            if (connections != null)
            {
                _connections.AddRange(connections);
            }

            if (_connections.Count == 0)
            {
                var environmentInfo = new EnvironmentInfo(_configurationManager.GetReader(_configurationManager.SystemDomain.DomainId));
                _connections.AddRange(ReadTcpEndpoints(_cacheConfiguration, environmentInfo, fallbackToLocalhost).Select(e => new TcpConnection(Id, e.Host, e.Port, _cacheConfiguration.ClientRetryInterval)));
            }
            if (_connections.Count == 0)
            {
                throw new ArgumentException("No endpoints configured");
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //release managed resources
                _connections.ForEach(c => c.Dispose());
                _connections.Clear();
            }
        }

        /// <summary>
        /// Snapshots the eligible connections under the lock and picks one by key hash, so the same
        /// key maps to the same host only while the eligible set is unchanged. Returns null when
        /// nothing is eligible; excludeHosts must not be null.
        /// </summary>
        public string SelectHost(string key, List<string> excludeHosts)
        {
            List<TcpConnection> connections;
            lock (_connections)
            {
                connections = _connections.Where(c => c.IsAvailable && !excludeHosts.Contains(c.Host)).ToList();
            }
            if (connections.Count == 0)
            {
                return null;
            }

            int modulo;
            if (String.IsNullOrEmpty(key))
            {
                // An empty or null key always takes the first eligible host.
                modulo = 0;
            }
            else
            {
                // Example: key "ab" hashes to 97*31+98 = 3105, and with 3 eligible hosts 3105 % 3
                // = 0 picks the first. The remainder can be negative after overflow, but it stays
                // within (-count, count), so Math.Abs cannot fail.
                modulo = Math.Abs(HashKey(key) % connections.Count);
            }

            var connection = connections.Skip(modulo).FirstOrDefault();
            return connection != null ? connection.Host : null;
        }

        /// <summary>
        /// Status tells the caller what to do with a null result: AsyncReconnect means try
        /// elsewhere while a reconnect runs, ConnectFail and Unavailable mean the host failed now.
        /// </summary>
        public IConnection TakeConnection(string host, out ConnectionStatus status)
        {
            lock (_connections)
            {
                var connection = WaitForConnectionUnlocked(host);
                if (connection == null || connection.IsReconnect)
                {
                    status = ConnectionStatus.AsyncReconnect;
                    return null;
                }

                if (connection.Exception == null)
                {
                    connection.Busy = true;
                    status = ConnectionStatus.Connection;
                    return connection;
                }

                if (connection.IsAvailable)
                {
                    // With other hosts to fall back on, a broken connection is repaired in the
                    // background so this caller is not delayed. A first connect or a single host
                    // connects inline instead.
                    if (!connection.IsInitialConnect && _connections.Count > 1)
                    {
                        // Set before the task starts, so callers arriving meanwhile get
                        // AsyncReconnect at the check above.
                        connection.IsReconnect = true;
                        status = ConnectionStatus.AsyncReconnect;
                        Task.Factory.StartNew(() => TryReconnect(connection));
                    }
                    else
                    {
                        if (connection.Connect())
                        {
                            connection.Busy = true;
                            status = ConnectionStatus.Connection;
                            return connection;
                        }
                        status = ConnectionStatus.ConnectFail;
                    }
                }
                else
                {
                    status = ConnectionStatus.Unavailable;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs outside the lock; clears IsReconnect whether or not Connect succeeded, stamping
        /// FailedOn only on failure.
        /// </summary>
        private static void TryReconnect(TcpConnection connection)
        {
            if (!connection.Connect())
            {
                connection.FailedOn = DateTime.UtcNow;
            }
            connection.IsReconnect = false;
        }

        /// <summary>
        /// Rejects connections belonging to another manager instance by comparing manager ids.
        /// </summary>
        public void ReturnConnection(IConnection connection)
        {
            if (connection.ManagerId != Id)
            {
                throw new ArgumentException(string.Format("Connection from other manager returned"), "connection");
            }

            lock (_connections)
            {
                ((TcpConnection)connection).Busy = false;
                // Wakes all threads blocked in WaitForConnectionUnlocked; each rechecks its own
                // host's Busy flag.
                Monitor.PulseAll(_connections);
            }
        }

        public void FailConnection(IConnection connection, Exception ex)
        {
            if (connection.ManagerId != Id)
            {
                throw new ArgumentException(string.Format("Connection from other manager returned"), "connection");
            }
            ((TcpConnection)connection).SetFailed(ex, true);
            
            // Returning after SetFailed clears Busy and wakes waiters, so the next TakeConnection
            // meets the recorded failure.
            ReturnConnection(connection);
        }

        /// <summary>
        /// Must be called while holding the lock on _connections, because Monitor.Wait releases
        /// that lock while sleeping and takes it back on waking. Throws for a host that is not
        /// configured.
        /// </summary>
        private TcpConnection WaitForConnectionUnlocked(string host)
        {
            var connection = _connections.FirstOrDefault(c => c.Host == host);
            if (connection == null)
            {
                throw new ArgumentException(string.Format("trying to connect to {0} which is not configured", host));
            }

            while (connection != null && connection.Busy)
            {
                Monitor.Wait(_connections);
                connection = _connections.FirstOrDefault(c => c.Host == host);
            }
            return connection;
        }

        private static int HashKey(string key)
        {
            // Polynomial hash with multiplier 31; the int arithmetic wraps on long keys, so the
            // result may be negative.
            return key.Aggregate(0, (hash, chr) => (hash * 31) + chr);
        }

        internal static IEnumerable<TcpEndpoint> ReadTcpEndpoints(CacheConfiguration cacheConfiguration, IEnvironmentInfo environmentInfo, bool fallbackToLocalhost)
        {
            // "Unknown" goes in first so that, after the reversal below, it is tried last.
            // Example: host roles Web, Batch give the order Batch, Web, Unknown.
            List<string> roles = new List<string> { "Unknown" };
            var environmentHost = environmentInfo.GetHost();
            if (environmentHost != null)
            {
                roles.AddRange(environmentHost.Roles);
                roles.Reverse();
            }
            List<string> hosts = new List<string>();
            foreach (var role in roles)
            {
                // The first role whose network lists at least one host wins; later roles are
                // ignored.
                var network = cacheConfiguration.Networks.FirstOrDefault(n => n.Name == role);
                if (network != null && network.Hosts.Count > 0)
                {
                    hosts = network.Hosts;
                    break;
                }
            }

            // Without the fallback an empty list is returned, which makes IntializeConnections
            // throw.
            if (hosts.Count == 0 && fallbackToLocalhost)
            {
                Log.ReportWarning(string.Format("No hosts found for roles {0}. Falling back to localhost", String.Join(",", roles)));
                hosts = new List<string> { "localhost" };
            }
            
            return hosts.Select(h => new TcpEndpoint { Host = h, Port = cacheConfiguration.Port }).ToList();
        }

        /// <summary>
        /// Builds a new log object on every access.
        /// </summary>
        private static ISysLogBase Log => new SysLog("PRIVITIA.Welfare.Common.MemoryCache.Client", ConfigurationManager.SystemDomainId);
    }
}
