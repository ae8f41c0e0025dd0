namespace Velletec.Database.Abstractions {
    /// <summary>
    /// Provides access to database information.
    /// </summary>
    public interface IDatabaseConfiguration {
        /// <summary>
        /// Gets the data source.
        /// Relates to where the database server is located.
        /// This Can either be a host name - where the default port is used -
        /// or a network address with a defined port.
        /// </summary>
        /// <value>The data source.</value>
        string DataSource { get; }
        
        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        /// <value>The name of the database.</value>
        string DatabaseName { get; }
        
        /// <summary>
        /// Gets the schema of the database.
        /// Can be <see langword="null"/>, in which case no schema is 
        /// created and the domain schema is seen as the database schema.
        /// </summary>
        /// <value>The schema.</value>
        string Schema { get; }

        /// <summary>
        /// Gets the application user identifier.
        /// This is the account used when performing normal
        /// operations from an application, as opposed to
        /// modifying database schema or related data.
        /// </summary>
        /// <value>The application user identifier.</value>
        string ApplicationUserId { get; }

        /// <summary>
        /// Gets the password for the application user account.
        /// </summary>
        /// <value>The application user password.</value>
        string ApplicationUserPassword { get; }

        /// <summary>
        /// Gets the installation user identifier.
        /// This is the account used when altering the
        /// database schema or related data.
        /// </summary>
        /// <value>The installation user identifier.</value>
        string InstallationUserId { get; }

        /// <summary>
        /// Gets the password for the installation user account.
        /// </summary>
        /// <value>The installation user password.</value>
        string InstallationUserPassword { get; }
    }
}
