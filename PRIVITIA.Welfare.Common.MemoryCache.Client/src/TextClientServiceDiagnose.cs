/*
 * Checks a memory cache deployment by writing a random key through one configured endpoint and
 * reading it back from that host and, when other hosts are configured, from each of them. The
 * constructor resolves the configuration, environment and client factory, using defaults for any
 * that are not passed, and builds one connection per endpoint. PerformDiagnostics walks those
 * connections and hands each primary/secondary pair to the private overload, which reports every
 * step and the verdict through OnLog. CacheClientFactoryImpl builds a text client for a single
 * host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.MemoryCache.Configuration;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
    public class TextClientServiceDiagnose
    {
        private readonly CacheConfiguration _cacheConfiguration;
        private readonly List<TcpConnection> _connections = new List<TcpConnection>();
        private readonly ICacheClientFactory _cacheClientFactory;

        public delegate void OnLogDelegate(string message);

        public event OnLogDelegate OnLog;

        public TextClientServiceDiagnose(OnLogDelegate onLog, CacheConfiguration cacheConfiguration = null, IEnvironmentInfo environmentInfo = null, ICacheClientFactory cacheClientFactory = null)
        {
            OnLog = onLog;

            _cacheConfiguration = cacheConfiguration ?? new ConfigurationSerializer2(ConfigurationManager.Instance, ConfigurationManager.SystemDomainId).Deserialize<CacheConfiguration>("Common.Services.MemoryCache");
            environmentInfo = environmentInfo ?? new EnvironmentInfo(ConfigurationManager.Instance.GetReader(ConfigurationManager.Instance.SystemDomain.DomainId));
            // Each endpoint becomes a connection that keeps its host, port and the configured
            // client retry interval.
            _connections.AddRange(TcpConnectionManager.ReadTcpEndpoints(_cacheConfiguration, environmentInfo, false)
                .Select(e => new TcpConnection(-1, e.Host, e.Port, _cacheConfiguration.ClientRetryInterval)));
            _cacheClientFactory = cacheClientFactory ?? new CacheClientFactoryImpl(_cacheConfiguration);
        }

        public bool PerformDiagnostics()
        {
            var @return = true;
            foreach(var primaryConnection in _connections)
            {
                // When some connection has another host, this primary is checked against every
                // other-host connection, and Any stops at the first failing pair. When all share
                // one host, only the first connection is checked and its result is returned at
                // once. An empty list returns true.
                if (_connections.Where(c => c.Host != primaryConnection.Host).Any())
                {
                    //Diagnose master-slave setup
                    if (_connections.Where(pc => pc.Host != primaryConnection.Host).Any(sc => !PerformDiagnostics(primaryConnection, sc)))
                        @return = false;
                }
                else
                {
                    //Diagnose single-instance setup
                    return PerformDiagnostics(primaryConnection, null);
                }
            }

            return @return;
        }

        /// <summary>
        /// The result is true only if the primary read matches the written bytes and, when a
        /// secondary is given, the secondary read matches too. Any exception is logged and counts
        /// as failure.
        /// </summary>
        private bool PerformDiagnostics(TcpConnection primaryConnection, TcpConnection secondaryConnection)
        {
            bool @return;
            try
            {

                var primaryClient = _cacheClientFactory.Create(primaryConnection);
                var secondaryClient = secondaryConnection == null ? null : _cacheClientFactory.Create(secondaryConnection);

                var key = new Crypto().GenerateKey(10);
                var value = Encoding.ASCII.GetBytes(new Crypto().GenerateKey(10));

                OnLog?.Invoke($"PrimaryConnection: {primaryConnection.Host}");
                OnLog?.Invoke($"SecondaryConnection: {secondaryConnection?.Host ?? "N/A"}");

                // The 300 ms pause comes before every read, including the secondary read that
                // checks whether the value is visible on the other host.
                primaryClient.Set(key, value, 0);
                Thread.Sleep(300);
                OnLog?.Invoke($"Key: {key}, value: {Encoding.Default.GetString(value)}.");

                var primaryValue = primaryClient.Get(key);
                OnLog?.Invoke($"Value from {primaryConnection.Host}: {Encoding.Default.GetString(primaryValue)}");
                // StructuralEqualityComparer compares the arrays element by element, so equal
                // contents match even when the arrays are separate objects.
                @return = StructuralComparisons.StructuralEqualityComparer.Equals(primaryValue, value);

                if (secondaryClient != null)
                {
                    var secondaryValue = secondaryClient.Get(key);
                    // A missing secondary value is logged with placeholder text. Because null
                    // never equals the written bytes, it fails the check.
                    OnLog?.Invoke($"Value from {secondaryConnection.Host}: {Encoding.Default.GetString(secondaryValue ?? Encoding.ASCII.GetBytes("NoValueFound!!"))}");
                    @return &= StructuralComparisons.StructuralEqualityComparer.Equals(secondaryValue, value);
                }



                // The test key is popped only through the primary client, and only when every
                // earlier step succeeded.
                primaryClient.Pop(key);


            }
            catch (Exception e)
            {
                OnLog?.Invoke(e.Message);
                @return = false;
            }

            OnLog?.Invoke(@return ? "Diagnose OK" : "Diagnose FAILED");


            return @return;
        }
    }

    public class CacheClientFactoryImpl : ICacheClientFactory
    {
        private readonly CacheConfiguration _cacheConfiguration;

        public CacheClientFactoryImpl(CacheConfiguration cacheConfiguration)
        {
            _cacheConfiguration = cacheConfiguration;
        }

        public ICacheClientSimple Create(TcpConnection connection)
        {
            // Only the connection's host is passed, so the manager is limited to that one host.
            var connectionManager = new TcpConnectionManager(_cacheConfiguration, new List<string> { connection.Host }, false);
            return new TextClientSimple(_cacheConfiguration, connectionManager);
        }
    }
}
