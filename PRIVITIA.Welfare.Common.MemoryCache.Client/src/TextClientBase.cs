/*
 * Base for cache clients that write a command to a pooled host connection and read back the result
 * type matching that command. ExecuteCommand calls itself after each failure, carrying three lists
 * across calls: hosts being reconnected, hosts given up on, and a text history of every step. When
 * no host can be selected, it logs that history and throws MemoryCacheException. Binary
 * serialization helpers turn values into bytes and back, and Dispose releases the connection
 * manager only when the client owns it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.MemoryCache.Command;
using PRIVITIA.Welfare.Common.MemoryCache.Protocol;
using PRIVITIA.Welfare.Common.OS;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
    public abstract class TextClientBase : IDisposable
    {
        private readonly IConnectionManager _connectionManager;
        /// <summary>
        /// True when this client owns the connection manager and must dispose it.
        /// </summary>
        private readonly bool _disposeConnectionManager;
        private readonly ICommandWriter _commandWriter;
        private readonly IResultReader _resultReader;
        private readonly ISysLogFactory _logFactory;

        protected TextClientBase(IConnectionManager connectionManager, bool disposeConnectionManager, ICommandWriter commandWriter, IResultReader resultReader, ISysLogFactory logFactory = null)
        {
            _connectionManager = connectionManager;
            _disposeConnectionManager = disposeConnectionManager;
            _commandWriter = commandWriter;
            _resultReader = resultReader;
            _logFactory = logFactory ?? new SysLogFactoryImpl();
        }

        /// <summary>
        /// Callers pass null for the three lists on the first call; each retry passes the same list
        /// instances so exclusions build up.
        /// </summary>
        protected Result ExecuteCommand(CommandBase command, string key, List<string> tryReconnectHosts, List<string> failedHosts, List<string> executeHistory)
        {
            if (tryReconnectHosts == null)
            {
                tryReconnectHosts = new List<string>();
            }
            if (failedHosts == null)
            {
                failedHosts = new List<string>();
            }
            if (executeHistory == null)
            {
                executeHistory = new List<string>();
            }

            var connCnt = _connectionManager.ConnectionHostCount;
            // When every host is mid-reconnect, waits 1.2 seconds so the background reconnects
            // have time to finish before selecting again.
            if (tryReconnectHosts.Count == connCnt)
            {
                executeHistory.Add(String.Format("All connections are trying to reconnect (reconnectHosts: {0}, connectionHosts: {1}). Sleep a bit", tryReconnectHosts.Count, connCnt));
                Thread.Sleep(1200);
            }

            executeHistory.Add(String.Format("Trying select host with {0} failed hosts and {1} tryReconnects of {2} total hosts", failedHosts.Count, tryReconnectHosts.Count, connCnt));

            // Prefers hosts that are neither failed nor reconnecting. If none remain, it picks
            // again excluding only failed hosts, so a reconnecting host gets a second try.
            // Example: with hosts A and B, where A is reconnecting and B has failed, the first
            // call returns null and the second picks A.
            var host = _connectionManager.SelectHost(key, failedHosts.Union(tryReconnectHosts).ToList()) 
                ?? _connectionManager.SelectHost(key, failedHosts);

            // Reached when every host is failed or unavailable; the history is attached to the
            // error log before throwing.
            if (host == null)
            {
                var log = _logFactory.CreateSysLog("PRIVITIA.Welfare.Common.MemoryCache.Client", ConfigurationManager.SystemDomain.DomainId);
                var msg = String.Format("No available Bramezo Memory Cache host avilable after trying {0} host(s) ([{1}] from host {2}), is Bramezo Memory Cache service running?", failedHosts.Count, String.Join(",", failedHosts), new IPGlobalProperties().GetFqdn());
                
                log.AddInformation("Application", ConfigurationManager.ApplicationKey);
                log.AddInformation("MemCache Key", key);
                log.AddInformation("MemCache CommandType", command.GetType().ToString());

                int i = 0;
                // Numbers the history entries executeHistory.0, executeHistory.1 and so on as they
                // are added.
                executeHistory.ForEach(ehStr => log.AddInformation(String.Format("executeHistory.{0}", i++), ehStr));
                log.ReportError(msg);
                throw new MemoryCacheException(msg);
            }

            executeHistory.Add("Will work with host " + host);

            var connStatus = ConnectionStatus.Unavailable;
            var connection = _connectionManager.TakeConnection(host, out connStatus);
            if (connection == null)
            {
                // A host already in tryReconnectHosts was chosen only through the fallback
                // selection; a second refusal moves it to failedHosts for good.
                if (tryReconnectHosts.Contains(host))
                {
                    executeHistory.Add("Add to failed after reconnect attempt done " + host);
                    failedHosts.Add(host);
                    tryReconnectHosts.Remove(host);
                }
                else if (connStatus == ConnectionStatus.AsyncReconnect)
                {
                    executeHistory.Add("Add to tryReconnectHosts " + host);
                    tryReconnectHosts.Add(host);
                }
                else
                {
                    executeHistory.Add("Add to failedHosts " + host);
                    failedHosts.Add(host);
                }              
                return ExecuteCommand(command, key, tryReconnectHosts, failedHosts, executeHistory);
            }

            try
            {
                _commandWriter.Write(connection.Stream, command);
                connection.Stream.Flush();

                Result result;

                // The response format depends on the command type, so the matching reader is
                // chosen; commands not listed use the plain result reader.
                if (command is GetCommandBase)
                {
                    result = _resultReader.ReadGetResult(connection.Stream);
                }
                else if (command is StatsCommand)
                {
                    result = _resultReader.ReadStatsResult(connection.Stream);
                }
                else if (command is BramezoListCollectionCommand)
                {
                    result = _resultReader.ReadKeyResult(connection.Stream);
                }
                else if (command is BramezoGetAllKeysCommand)
                {
                    result = _resultReader.ReadGetAllKeysResult(connection.Stream);
                }
                else
                {
                    result = _resultReader.ReadResult(connection.Stream);
                }
                // Returned only after the whole response is read, so no other caller can use the
                // stream in the middle of a reply.
                _connectionManager.ReturnConnection(connection);
                return result;
            }
            catch (ProtocolException ex)
            {
                var msg = String.Format("ExecuteCommand failed due to: {0}, failing connection {1}", ex.Message, connection);
                _logFactory.CreateSysLog("PRIVITIA.Welfare.Common.MemoryCache.Client", ConfigurationManager.SystemDomain.DomainId).ReportWarning(msg, ex);
                executeHistory.Add(msg);
                // Marks the connection failed rather than excluding the host, so a retry on the
                // same host goes through the manager's reconnect path.
                _connectionManager.FailConnection(connection, ex);
                return ExecuteCommand(command, key, tryReconnectHosts, failedHosts, executeHistory);
            }
            catch (ConnectionException ex) when (ex.InnerException is NotSupportedException)
            {
                var msg = String.Format("ExecuteCommand failed due to: {0}, returning connection {1}", ex.Message, connection);
                _logFactory.CreateSysLog("PRIVITIA.Welfare.Common.MemoryCache.Client", ConfigurationManager.SystemDomain.DomainId).ReportError(msg, ex);
                executeHistory.Add(msg);
                // The connection is returned unchanged and the host is not excluded before
                // retrying.
                _connectionManager.ReturnConnection(connection);
                return ExecuteCommand(command, key, tryReconnectHosts, failedHosts, executeHistory);
            }
            catch (MemoryCacheException ex)
            {
                var msg = String.Format("ExecuteCommand failed due to: {0}, returning connection {1}", ex.Message, connection);
                _logFactory.CreateSysLog("PRIVITIA.Welfare.Common.MemoryCache.Client", ConfigurationManager.SystemDomain.DomainId).ReportWarning(msg, ex);
                executeHistory.Add(msg);
                _connectionManager.ReturnConnection(connection);
                // Unlike the cases above, the host is excluded, so the retry must pick another
                // one.
                failedHosts.Add(host);
                return ExecuteCommand(command, key, tryReconnectHosts, failedHosts, executeHistory);
            }
            catch (Exception ex)
            {
                var msg = String.Format("Uncaught exception: {0}, connection {1} may not be returned", ex.Message, connection);
                _logFactory.CreateSysLog("PRIVITIA.Welfare.Common.MemoryCache.Client", ConfigurationManager.SystemDomain.DomainId).ReportError(msg, ex);
                // Any other exception is logged as an error and rethrown to the caller.
                throw;
            }
        }

        /// <summary>
        /// Null maps to null; anything else must be serializable by BinaryFormatter. Deserialize
        /// reverses it.
        /// </summary>
        protected static byte[] Serialize(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            IFormatter formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        protected static object Deserialize(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            IFormatter formatter = new BinaryFormatter();
            using (var stream = new MemoryStream(data))
            {
                return formatter.Deserialize(stream);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The connection manager is disposed only when ownership was passed in at construction.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                //release managed resources
                if (_disposeConnectionManager)
                {
                    _connectionManager.Dispose();
                }
            }
        }
    }
}
