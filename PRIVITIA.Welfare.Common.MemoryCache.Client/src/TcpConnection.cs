/*
 * Holds one TCP connection to a cache server at Host and Port along with its failure state, which
 * decides when the connection may be tried again. Exception also serves as the state flag: it is
 * the shared InitialException before any Connect, null while connected, and the last error after a
 * failure, with FailedOn plus the retry interval gating IsAvailable.
 */
using System;
using System.IO;
using PRIVITIA.Welfare.Common.Net;

namespace PRIVITIA.Welfare.Common.MemoryCache.Client
{
    public class TcpConnection : IConnection, IDisposable
    {
        /// <summary>
        /// Shared marker compared by reference, so IsInitialConnect is true only until the first
        /// Connect or SetFailed replaces it.
        /// </summary>
        private static readonly Exception InitialException = new Exception();

        private ITcpClient _client;
        private readonly TimeSpan _clientRetryInterval;

        public int ManagerId { get; protected set; }
        public Stream Stream { get; private set; }
        public DateTime FailedOn { get; set; }
        public Exception Exception { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public bool Busy { get; set; }

        public bool IsReconnect { get; set; }

        public bool IsInitialConnect => Exception == InitialException;

        public TcpConnection(int managerId, string host, int port, TimeSpan clientRetryInterval)
        {
            ManagerId = managerId;
            Host = host;
            Port = port;
            _clientRetryInterval = clientRetryInterval;
            Exception = InitialException;
        }

        public virtual bool Connect()
        {
            try
            {
                // Cleared before the attempt so a successful connect leaves no error; a failure
                // sets it again below along with FailedOn.
                Exception = null;
                _client = new TcpClientIp46(Host, Port);
                Stream = new TcpConnectionStream(this, new BufferedStream(_client.GetStream()));
                return true;
            }
            catch (Exception e)
            {
                Stream = null;
                Exception = e;
                FailedOn = DateTime.UtcNow;
                return false;
            }
        }

        internal void SetFailed(Exception ex, bool resetFailedOn = true)
        {
            Exception = ex;
            // Passing false keeps the earlier timestamp, so the retry wait is measured from the
            // first failure.
            if (resetFailedOn) FailedOn = DateTime.UtcNow;
            if (Stream != null) Stream.Dispose();
        }

        public bool IsAvailable
        {
            get
            {
                // Example: with a 30 s interval, a connection that failed at time t becomes
                // available only after t plus 30 s; a new one is available at once, because
                // FailedOn is still DateTime.MinValue.
                if (Exception != null)
                    return DateTime.UtcNow > FailedOn.Add(_clientRetryInterval);

                return true;
            }
        }

        public override string ToString()
        {
            return Exception == null
                ? $"[TcpConnection(Host={Host}, Port={Port}, Busy={Busy})]"
                : $"[TcpConnection(Host={Host}, Port={Port}, Exception={Exception.Message}, FailedOn={FailedOn})]";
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
                if (Stream != null)
                {
                    Stream.Dispose();
                    Stream = null;
                }

                if (_client != null)
                {
                    _client.Close();
                    _client = null;
                }
            }
        }
    }
}
