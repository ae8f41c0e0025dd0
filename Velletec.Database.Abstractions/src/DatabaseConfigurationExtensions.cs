namespace Velletec.Database.Abstractions {
    /// <summary>
    /// Provides extensions methods for <see cref="IDatabaseConfiguration"/>.
    /// </summary>
    public static class DatabaseConfigurationExtensions {
        /// <summary>
        /// Determines whether the <see cref="IDatabaseConfiguration"/> implementation
        /// is null or empty.
        /// </summary>
        /// <returns><c>true</c> if this instance is null or empty; otherwise, <c>false</c>.</returns>
        /// <param name="databaseConfiguration">Database configuration.</param>
        public static bool IsNullOrEmpty(this IDatabaseConfiguration databaseConfiguration) {
            if (databaseConfiguration == null || (databaseConfiguration == EmptyDatabaseConfiguration.Instance)) {
                return true;
            }
            return (string.IsNullOrWhiteSpace(databaseConfiguration.DataSource) &&
                string.IsNullOrWhiteSpace(databaseConfiguration.DatabaseName) &&
                string.IsNullOrWhiteSpace(databaseConfiguration.Schema) &&
                string.IsNullOrWhiteSpace(databaseConfiguration.ApplicationUserId) &&
                string.IsNullOrWhiteSpace(databaseConfiguration.ApplicationUserPassword) &&
                string.IsNullOrWhiteSpace(databaseConfiguration.InstallationUserId) &&
                string.IsNullOrWhiteSpace(databaseConfiguration.InstallationUserPassword));
        }
    }
}
