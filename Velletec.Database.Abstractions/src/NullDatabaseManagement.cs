/*
 * Stands in for IDatabaseManagement where no real database is needed: every call completes at once
 * without contacting a server.
 */
namespace Velletec.Database.Abstractions {
    using System.Threading.Tasks;

    /// <summary>
    /// Aims to provide an instance where an actual database management
    /// is not required.
    /// </summary>
    public class NullDatabaseManagement : IDatabaseManagement {
        /// <summary>
        /// The private constructor makes the static Instance the only instance.
        /// </summary>
        private NullDatabaseManagement() {
        }

        /// <inheritdoc/>
        public Task<IDatabaseConfiguration> CreateOrUpdateDatabaseAsync(string dataSource, string databaseIdentifier, string adminUserId, string adminUserPassword, CreateDatabaseOptions options, string domainId = null) {
            // Returns the shared empty configuration, which IsNullOrEmpty matches by reference and
            // reports as empty.
            return Task.FromResult(EmptyDatabaseConfiguration.Instance as IDatabaseConfiguration);
        }

        /// <inheritdoc/>
        public Task<bool> DatabaseExistsAsync(string databaseIdentifier, string adminUserId, string adminUserPassword, string domainId = null) {
            // Always false, so the CreateDatabaseAsync extension never throws
            // DatabaseAlreadyExistsException here.
            return Task.FromResult(false);
        }

        /// <inheritdoc/>
        public Task DeleteDatabaseAsync(string databaseIdentifier, string adminUserId, string adminUserPassword, string domainId = null) {
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task<(bool Found, IDatabaseConfiguration Config)> TryGetDatabaseConfigurationAsync(string databaseIdentifier, string domainId = null) {
            // Never found, so GetDatabaseConfigurationAsync throws DatabaseDoesNotExistException,
            // even with system fallback; the cast gives the null tuple element its type.
            return Task.FromResult((false, null as IDatabaseConfiguration));
        }

        /// <summary>
        /// Gets an instance of <see cref="NullDatabaseManagement"/>.
        /// </summary>
        /// <value>The instance.</value>
        public static IDatabaseManagement Instance { get; } = new NullDatabaseManagement();
    }
}
