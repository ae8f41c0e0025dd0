namespace Velletec.Database.Abstractions {
    using System.Threading.Tasks;


    /// <summary>
    /// Relates to the provider of a connection string via <see cref="IDatabaseConfiguration"/>.
    /// </summary>
    /// <example>
    /// <code>
    /// using (var connection = new SqlConnection(await provider.GetConnectionStringAsync(DatabaseIdentifier, ConnectionStringType.Application).ConfigureAwait(false))) {
    ///     // The rest of the code.
    /// }
    /// </code>
    /// </example>
    public interface IConnectionStringProvider {
        /// <summary>
        /// Gets the connection string for a given <paramref name="databaseIdentifier"/> and <paramref name="type"/>.
        /// </summary>
        /// <returns>The connection string.</returns>
        /// <param name="databaseIdentifier">The database identifier. This is the name that an application
        /// uses to reference the database that it's using.</param>
        /// <param name="type">The type of connection string we need to obtain.</param>
        Task<string> GetConnectionStringAsync(string databaseIdentifier, ConnectionStringType type);
    }
}
