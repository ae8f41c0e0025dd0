/*
 * Begins a transaction on a given Connection. The connection may already be open, or, when
 * connectionOwner is true, this object opens it itself and later closes and disposes it. The
 * constructor and BeginTransactionAsync both finish with a live DbTransaction and InTransaction
 * set. Commit or Rollback clear the flag. Dispose runs Close, which rolls back anything still open
 * before releasing an owned connection, and after Close, Commit and Rollback throw.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.Data
{
    public class Transaction : IDisposable
    {
        #region Fields
        /// <summary>
        /// When true, the connection is opened here, closed in Close and disposed in Dispose.
        /// </summary>
        private readonly bool _connectionOwner;
        /// <summary>
        /// Set by Close, so Close runs once and later Commit or Rollback calls throw.
        /// </summary>
        private bool _closed;
        private bool _disposed;
        private DbTransaction _dbTransaction;
        #endregion
        #region Properties
        public bool InTransaction { get; private set; }
        public Connection Connection { get; }
        public IDbTransaction DbTransaction => _dbTransaction;
        public IsolationLevel IsolationLevel => _dbTransaction.IsolationLevel;
        #endregion
        #region Constructors
        /// <summary>
        /// This is only used the mock transaction, and is
        /// not associated with any connection
        /// </summary>
        [Obsolete("Only intended for Mock")]
        public Transaction()
        {
        }

        public Transaction(Connection connection, bool connectionOwner, IsolationLevel isolation = IsolationLevel.Unspecified)
        {
            _connectionOwner = connectionOwner;
            Connection = connection;

            if (_connectionOwner)
            {
                // Opening must precede BeginTransaction; a non-owner must pass an already open
                // connection.
                Connection.Open();
            }

            //do it to throw execption when it's closed
            _dbTransaction = BeginOrRelease(connection, _connectionOwner, isolation);
            if (_dbTransaction == null)
            {
                throw new ApplicationException("BeginTransaction failed");
            }
            this.InTransaction = true;
        }

        /// <summary>
        /// Used by BeginTransactionAsync, which has already opened the connection if needed and
        /// begun the transaction.
        /// </summary>
        private Transaction(Connection connection, bool connectionOwner, DbTransaction transaction)
        {
            _connectionOwner = connectionOwner;
            Connection = connection;

            _dbTransaction = transaction;
            if (_dbTransaction == null)
            {
                throw new ApplicationException("BeginTransaction failed");
            }
            this.InTransaction = true;
        }
        #endregion
        #region Dispose
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region Methods
        public void Rollback()
        {
            if (_closed)
            {
                throw new ApplicationException("Rollback cannot be performed on a closed transaction");
            }

            // Cleared before rolling back, so if Rollback throws, Close will not try again.
            this.InTransaction = false;
            _dbTransaction?.Rollback();
        }

        public void Commit()
        {
            if (_closed)
            {
                throw new ApplicationException("Commit cannot be performed on a closed transaction");
            }
            _dbTransaction?.Commit();
            // Cleared only after Commit returns, so a failed commit leaves InTransaction true and
            // Dispose rolls back.
            this.InTransaction = false;
        }
        #endregion
        #region Factory Methods
        public static async Task<Transaction> BeginTransactionAsync(Connection connection, bool connectionOwner, IsolationLevel isolationLevel = IsolationLevel.Unspecified, CancellationToken cancellationToken = default)
        {
            if (connectionOwner)
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
            }

            return new Transaction(connection, connectionOwner, BeginOrRelease(connection, connectionOwner, isolationLevel));
        }

        /// <summary>
        /// Begins the transaction; when that fails, a connection that the transaction owns is closed
        /// and disposed before the error goes on.
        /// </summary>
        private static DbTransaction BeginOrRelease(Connection connection, bool connectionOwner, IsolationLevel isolation)
        {
            try
            {
                return connection.Conn.BeginTransaction(isolation);
            }
            catch
            {
                if (connectionOwner)
                {
                    connection.Close();
                    connection.Dispose();
                }
                throw;
            }
        }
        #endregion
        #region Route Methods
        private void Close()
        {
            if (!_closed)
            {
                try
                {
                    // Uncommitted work is rolled back here, for example when a using block is left by
                    // an exception.
                    if (this.InTransaction)
                    {
                        Rollback();
                    }
                }
                finally
                {
                    try
                    {
                        if (_connectionOwner)
                        {
                            Connection.Close();
                        }
                    }
                    finally
                    {
                        _closed = true;
                    }
                }
            }
        }
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                try
                {
                    Close();
                }
                finally
                {
                    // Dispose always passes true; an instance without a DbTransaction skips this
                    // block.
                    if (disposing && _dbTransaction != null)
                    {
                        try
                        {
                            _dbTransaction.Dispose();
                        }
                        finally
                        {
                            if (_connectionOwner)
                            {
                                Connection.Dispose();
                            }
                        }
                    }

                    _disposed = true;
                }
            }
        }
        #endregion
    }
}
