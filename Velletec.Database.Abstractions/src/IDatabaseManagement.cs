namespace Velletec.Database.Abstractions {
    using System.Threading.Tasks;

    /// <summary>
    /// Relates to the interface on how to manage a database.
    /// </summary>
    public interface IDatabaseManagement {
        /// <summary>
        /// Create a new database or update the settings for an existing database.
        /// </summary>
        /// <returns>The newly created or modified <see cref="IDatabaseConfiguration"/>.</returns>
        /// <param name="dataSource">Relates to where the database server is located
        /// This Can either be a host name - where the default port is used -
        /// or a network address with a defined port.</param>
        /// <param name="databaseIdentifier">The database identifier. This is the name that an application
        /// uses to reference the database that it's using.</param>
        /// <param name="adminUserId">The user identifier that has administration rights for the database.</param>
        /// <param name="adminUserPassword">The password associated with the user account.</param>
        /// <param name="options">Specific options (or one of the simpler method overloads).</param>
        /// <param name="domainId">The domain id to create the database.
        /// Defaults to the system domain.</param>
        Task<IDatabaseConfiguration> CreateOrUpdateDatabaseAsync(string dataSource, string databaseIdentifier, string adminUserId, string adminUserPassword, CreateDatabaseOptions options, string domainId = null);

        /// <summary>
        /// Determines whether a database exists with the given identifier.
        /// </summary>
        /// <returns><c>true</c> if the specified databaseName exists; otherwise, <c>false</c>.</returns>
        /// <param name="databaseIdentifier">The database identifier. This is the name that an application
        /// uses to reference the database that it's using.</param>
        /// <param name="adminUserId">The user identifier that has administration rights for the database.</param>
        /// <param name="adminUserPassword">The password associated with the user account.</param>
        /// <param name="domainId">The domain id to create the database.
        /// Defaults to the system domain.</param>
        Task<bool> DatabaseExistsAsync(string databaseIdentifier, string adminUserId, string adminUserPassword, string domainId = null);

        /// <summary>
        /// Deletes a database with the given <paramref name="databaseIdentifier"/>.
        /// </summary>
        /// <returns>The database async.</returns>
        /// <param name="databaseIdentifier">The database identifier. This is the name that an application
        /// uses to reference the database that it's using.</param>
        /// <param name="adminUserId">The user identifier that has administration rights for the database.</param>
        /// <param name="adminUserPassword">The password associated with the user account.</param>
        /// <param name="domainId">The domain id to create the database.
        /// Defaults to the system domain.</param>
        Task DeleteDatabaseAsync(string databaseIdentifier, string adminUserId, string adminUserPassword, string domainId = null);

        /// <summary>
        /// Tries to get the database configuration for a given database identifier.
        /// </summary>
        /// <returns>True if a configuration was found; a tuple with true if it found, otherwise false and null.</returns>
        /// <param name="databaseIdentifier">The database identifier. This is the name that an application
        /// uses to reference the database that it's using.</param>
        /// <param name="domainId">The domain id to create the database.
        /// Defaults to the system domain.</param>
        Task<(bool Found, IDatabaseConfiguration Config)> TryGetDatabaseConfigurationAsync(string databaseIdentifier, string domainId = null);
    }
}
