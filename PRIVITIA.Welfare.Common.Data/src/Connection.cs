/*
 * Wraps a provider DbConnection that only code in the same assembly can supply, since the
 * constructor is internal, and forwards each operation and property straight to it without keeping
 * state of its own. The transaction methods add the one extra step: they open the connection first
 * when it is not already open, then build a Transaction around this wrapper. Callers can therefore
 * begin a transaction on a closed connection without calling Open themselves. The synchronous and
 * asynchronous paths differ only in how that open is performed.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace PRIVITIA.Welfare.Common.Data
{
    /// <summary>
    ///     Wraps <see cref="IDbConnection"/> adding Dispose and BeginTransaction methods.
    /// </summary>
    public class Connection : IDisposable
    {
        #region CONSTRUCTORS
        /// <param name="connection">Connection to wrap</param>
        internal Connection(DbConnection connection) { Conn = connection; }

        #endregion

        #region EXPOSED OBJECTS
        /// <summary>
        ///     The connection it wraps.
        /// </summary>
        public IDbConnection DbConnection { get { return Conn; } }

        #endregion

        #region INTERNAL OBJECTS
        /// <summary>
        /// Set only by the constructor and never replaced, so every member acts on one and the same
        /// provider object; the public DbConnection property returns it typed as IDbConnection,
        /// which has no OpenAsync.
        /// </summary>
        internal DbConnection Conn { get; }

        #endregion

        #region METHODS
        /// <summary>
        ///     Closes and Disposes the underyling connection.
        /// </summary>
        public void Dispose()
        {
            // Closing comes before disposing; afterwards every member here still points at the
            // disposed Conn, so the wrapper should not be used again.
            Conn.Close();
            Conn.Dispose();
        }

        /// <summary>
        ///     Begins an Unspecified transaction on the connection.
        /// </summary>
        /// <returns>An object representing the new transaction.</returns>
        public virtual Transaction BeginTransaction()
        {
            // Delegates to the isolation overload so the open-on-demand step lives in one place;
            // both are virtual, so overriding that overload also changes this path.
            return BeginTransaction(IsolationLevel.Unspecified);
        }

        /// <summary>
        ///     Begins an transaction with the specified isolation level on the connection.
        /// </summary>
        /// <param name="isolation">The isolation level under which the transaction should run.</param>
        /// <returns>An object representing the new transaction.</returns>
        public virtual Transaction BeginTransaction(IsolationLevel isolation)
        {
            // Any state other than Open, such as Closed or Broken, triggers Open; an already open
            // connection is used as it is, so repeated calls do not reopen it.
            if (Conn.State != ConnectionState.Open) Conn.Open();
            return new Transaction(this, false, isolation);
        }

        /// <summary>
        ///     Begins an Unspecified transaction on the connection.
        /// </summary>
        /// <param name="cancellationToken">An optional token to cancel the asynchronous operation. The default value is None.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public virtual Task<Transaction> BeginTransactionAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return BeginTransactionAsync(IsolationLevel.Unspecified, cancellationToken);
        }

        /// <summary>
        ///     Begins an transaction with the specified isolation level on the connection.
        /// </summary>
        /// <param name="isolation">The isolation level under which the transaction should run.</param>
        /// <param name="cancellationToken">An optional token to cancel the asynchronous operation. The default value is None.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public virtual async Task<Transaction> BeginTransactionAsync(IsolationLevel isolation, CancellationToken cancellationToken = default(CancellationToken))
        {
            // If the token is cancelled or the open fails, the exception surfaces from the awaited
            // task and no Transaction is created; without ConfigureAwait the continuation resumes
            // on the caller's captured context.
            if (Conn.State != ConnectionState.Open) await Conn.OpenAsync(cancellationToken);
            return new Transaction(this, false, isolation);
        }

        /// <summary>
        ///     Closes the connection to the database. This is the preferred method of closing any open connection.
        /// </summary>
        /// <remarks>
        ///     The Close method rolls back any pending transactions. It then releases the connection to the connection pool, or
        ///     closes the connection if connection pooling is disabled.An application can call Close or Dispose more than one
        ///     time. No exception is generated.
        /// </remarks>
        public void Close()
        {
            Conn.Close();
        }

        /// <summary>
        ///     Changes the current database for an open connection.
        /// </summary>
        /// <param name="databaseName">The name of the database to which to switch.</param>
        public void ChangeDatabase(string databaseName)
        {
            Conn.ChangeDatabase(databaseName);
        }

        /// <summary>
        ///     Creates a <see cref="IDbCommand"/> object associated with the <see cref="IDbConnection"/>.
        /// </summary>
        /// <returns><see cref="IDbCommand"/></returns>
        public IDbCommand CreateCommand()
        {
            return Conn.CreateCommand();
        }

        /// <summary>
        ///     Opens a database connection with the settings specified by the ConnectionString.
        /// </summary>
        public void Open()
        {
            // Unlike BeginTransaction, this opens without checking State, so the provider's
            // exception reaches the caller when the connection is already open.
            Conn.Open();
        }

        /// <summary>
        ///     This is the asynchronous version of Open(). if the asynchronous operation fails, the returned <see cref="Task"/> contains the exception that caused the exception.
        /// </summary>
        /// <param name="cancellationToken">
        ///     A cancellation token can be used to request that the operation be abandoned before the connection timeout elapses. Exceptions will be reported via the returned
        ///     Task object.
        /// </param>
        public Task OpenAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Returns the provider's task without awaiting it, so failures and cancellation appear
            // only when the caller awaits.
            return Conn.OpenAsync(cancellationToken);
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// The provider decides whether a change is accepted while the connection is open.
        /// </summary>
        public string ConnectionString { get { return Conn.ConnectionString; } set { Conn.ConnectionString = value; } }

        public int ConnectionTimeout { get { return Conn.ConnectionTimeout; } }

        public string Database { get { return Conn.Database; } }

        /// <summary>
        /// Read live from Conn on each call, like the other getters; this is the value the
        /// transaction methods test before opening.
        /// </summary>
        public ConnectionState State { get { return Conn.State; } }

        #endregion
    }
}
