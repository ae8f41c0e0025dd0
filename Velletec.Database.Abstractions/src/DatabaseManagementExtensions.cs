namespace Velletec.Database.Abstractions {
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides extensions methods for <see cref="IDatabaseManagement"/>.
    /// </summary>
    public static class DatabaseManagementExtensions {
        // The variable to use if we want to indicate system level.
        private const string SystemDomainId = "*";

        /// <summary>
        /// Creates a new database with as many defaults as possible.
        /// </summary>
        /// <returns>The newly created <see cref="IDatabaseConfiguration"/>.</returns>
        /// <param name="databaseManagement">Database management.</param>
        /// <param name="dataSource">Relates to where the database server is located.
        /// This Can either be a host name - where the default port is used -
        /// or a network address with a defined port.</param>
        /// <param name="databaseIdentifier">The database identifier. This is the name that an application
        /// uses to reference the database that it's using.</param>
        /// <param name="adminUserId">The user identifier that has administration rights for the database.</param>
        /// <param name="adminUserPassword">The password associated with the user account.</param>
        /// <param name="domainId">The domain id to create the database.
        /// Defaults to the system domain.</param>
        /// <exception cref="ArgumentNullException"><paramref name="databaseManagement"/> is <see langword="null"/>.</exception>
        public static Task<IDatabaseConfiguration> CreateDatabaseAsync(this IDatabaseManagement databaseManagement, string dataSource, string databaseIdentifier, string adminUserId, string adminUserPassword, string domainId = null) {
            if (databaseManagement == null) {
                throw new ArgumentNullException(nameof(databaseManagement));
            }
            return CreateDatabaseAsync(databaseManagement, dataSource, databaseIdentifier, adminUserId, adminUserPassword, new CreateDatabaseOptions(), domainId);
        }

        /// <summary>
        /// Creates a new database with options.
        /// </summary>
        /// <returns>The newly created <see cref="IDatabaseConfiguration"/>.</returns>
        /// <param name="databaseManagement">Database management.</param>
        /// <param name="dataSource">Relates to where the database server is located
        /// This Can either be a host name - where the default port is used -
        /// or a network address with a defined port.</param>
        /// <param name="databaseIdentifier">The database identifier. This is the name that an application
        /// uses to reference the database that it's using.</param>
        /// <param name="adminUserId">The user identifier that has administration rights for the database.</param>
        /// <param name="adminUserPassword">The password associated with the user account.</param>
        /// <param name="options">Options.</param>
        /// <param name="domainId">The domain id to create the database.
        /// Defaults to the system domain.</param>
        /// <exception cref="ArgumentNullException"><paramref name="databaseManagement"/> is <see langword="null"/>.</exception>
        /// <exception cref="DatabaseAlreadyExistsException">A database is already present with the given <paramref name="databaseIdentifier"/>.</exception>
        public static async Task<IDatabaseConfiguration> CreateDatabaseAsync(this IDatabaseManagement databaseManagement, string dataSource, string databaseIdentifier, string adminUserId, string adminUserPassword, CreateDatabaseOptions options, string domainId = null) {
            if (databaseManagement == null) {
                throw new ArgumentNullException(nameof(databaseManagement));
            }
            if (await databaseManagement.DatabaseExistsAsync(databaseIdentifier, adminUserId, adminUserPassword, domainId).ConfigureAwait(continueOnCapturedContext: false)) {
                throw new DatabaseAlreadyExistsException("A database already exists with the given identifier.", databaseIdentifier);
            }
            return await databaseManagement.CreateOrUpdateDatabaseAsync(dataSource, databaseIdentifier, adminUserId, adminUserPassword, options, domainId).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Create a new database or update the settings for an existing database.
        /// </summary>
        /// <returns>The newly created or modified <see cref="IDatabaseConfiguration"/>.</returns>
        /// <param name="databaseManagement">Database management.</param>
        /// <param name="dataSource">Relates to where the database server is located
        /// This Can either be a host name - where the default port is used -
        /// or a network address with a defined port.</param>
        /// <param name="databaseIdentifier">The database identifier. This is the name that an application
        /// uses to reference the database that it's using.</param>
        /// <param name="adminUserId">The user identifier that has administration rights for the database.</param>
        /// <param name="adminUserPassword">The password associated with the user account.</param>
        /// <param name="domainId">The domain id to create the database.
        /// Defaults to the system domain.</param>
        public static Task<IDatabaseConfiguration> CreateOrUpdateDatabaseAsync(this IDatabaseManagement databaseManagement, string dataSource, string databaseIdentifier, string adminUserId, string adminUserPassword, string domainId = null) {
            if (databaseManagement == null) {
                throw new ArgumentNullException(nameof(databaseManagement));
            }
            return databaseManagement.CreateOrUpdateDatabaseAsync(dataSource, databaseIdentifier, adminUserId, adminUserPassword, new CreateDatabaseOptions(), domainId);
        }

        /// <summary>
        /// Gets a database configuration by the database identifier.
        /// </summary>
        /// <returns>The database configuration.</returns>
        /// <param name="databaseManagement">Database management.</param>
        /// <param name="databaseIdentifier">The database identifier. This is the name that an application
        /// uses to reference the database that it's using.</param>
        /// <param name="domainId">The domain id to create the database.
        /// Defaults to the system domain.</param>
        /// <param name="systemFallback">If set to <c>true</c>, and no specific configuration
        /// was found, a lookup is performed to see if there is a configuration on the system level.</param>
        /// <exception cref="ArgumentNullException"><paramref name="databaseManagement"/> is <see langword="null"/>.</exception>
        /// <exception cref="DatabaseDoesNotExistException">No configuration was found.</exception>
        public static async Task<IDatabaseConfiguration> GetDatabaseConfigurationAsync(this IDatabaseManagement databaseManagement, string databaseIdentifier, string domainId = null, bool systemFallback = false) {
            if (databaseManagement == null) {
                throw new ArgumentNullException(nameof(databaseManagement));
            }
            
            // Get an initial configuration.
            var (found, config) = await databaseManagement.TryGetDatabaseConfigurationAsync(databaseIdentifier, domainId).ConfigureAwait(continueOnCapturedContext: false);

            // Do a fallback to system level if we haven't found it yet.
            // It might be possible that the domain ID is already "*".
            if (!found && systemFallback && domainId != SystemDomainId) {
                (found, config) = await databaseManagement.TryGetDatabaseConfigurationAsync(databaseIdentifier, SystemDomainId).ConfigureAwait(continueOnCapturedContext: false);
            }

            // Nothing found, so throw.
            if (!found) {
                throw new DatabaseDoesNotExistException("No database configuration was found.", databaseIdentifier);
            }

            return config;
        }
    }
}
