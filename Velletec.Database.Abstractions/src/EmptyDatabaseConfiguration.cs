namespace Velletec.Database.Abstractions {
    /// <summary>
    /// An empty database configuration is useful when we need to return a configuration that is null or empty.
    /// </summary>
    public class EmptyDatabaseConfiguration : IDatabaseConfiguration {
        /// <inheritdoc/>
        public string DataSource => string.Empty;

        /// <inheritdoc/>
        public string DatabaseName => string.Empty;

        /// <inheritdoc/>
        public string Schema => string.Empty;

        /// <inheritdoc/>
        public string ApplicationUserId => string.Empty;

        /// <inheritdoc/>
        public string ApplicationUserPassword => string.Empty;

        /// <inheritdoc/>
        public string InstallationUserId => string.Empty;

        /// <inheritdoc/>
        public string InstallationUserPassword => string.Empty;

        /// <summary>
        /// Gets an instance of an empty database configuration.
        /// </summary>
        /// <value>The instance.</value>
        public static IDatabaseConfiguration Instance { get; } = new EmptyDatabaseConfiguration();
    }
}
