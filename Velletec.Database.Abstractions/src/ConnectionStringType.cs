namespace Velletec.Database.Abstractions {
    /// <summary>
    /// Describes all possible variations of a connection string.
    /// </summary>
    public enum ConnectionStringType {
        /// <summary>
        /// Relates to when using the database's connection string from an 
        /// application during regular operations.
        /// </summary>
        Application,

        /// <summary>
        /// Relates to the database connection string that provides access
        /// to altering the database and its data.
        /// </summary>
        Installation
    }
}
