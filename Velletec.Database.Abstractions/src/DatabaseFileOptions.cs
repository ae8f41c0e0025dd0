namespace Velletec.Database.Abstractions {
    using ByteSizeLib;

    /// <summary>
    /// General settings to apply to a database file.
    /// </summary>
    public class DatabaseFileOptions {
        /// <summary>
        /// Gets or sets the initial size of the database file.
        /// </summary>
        /// <value>The size.</value>
        public ByteSize? Size { get; set; }
        /// <summary>
        /// Gets or sets the maximum size of the database file.
        /// </summary>
        /// <value>The size of the max.</value>
        public ByteSize? MaxSize { get; set; }
        /// <summary>
        /// Gets or sets the growth factor of the database file.
        /// </summary>
        /// <value>The growth.</value>
        public ByteSize? Growth { get; set; }
    }
}
