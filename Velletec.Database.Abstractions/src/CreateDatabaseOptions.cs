namespace Velletec.Database.Abstractions {
    using System;
    
    /// <summary>
    /// Relates to all possible options when creating a database.
    /// </summary>
    public class CreateDatabaseOptions {
        /// <summary>
        /// Relates to the default schema: dbo.
        /// </summary>
        public const string DefaultSchema = "dbo";
        
        // The backing field.
        private string _schema;

        /// <summary>
        /// Initializes a new <see cref="CreateDatabaseOptions"/>.
        /// </summary>
        public CreateDatabaseOptions() {
            this._schema = DefaultSchema;
        }

        /// <summary>
        /// Gets the options that apply to the database file itself.
        /// By default the data is stored in a file with the same name as
        /// the database and the extension .MDF.
        /// </summary>
        /// <value>The file options.</value>
        public DatabaseFileOptions FileOptions { get; } = new DatabaseFileOptions();

        /// <summary>
        /// Gets the options that applies to the transaction log file.
        /// By default the data is stored in a file with the same name as
        /// the database and the extension .LDF.
        /// </summary>
        /// <value>The log file options.</value>
        public DatabaseFileOptions LogFileOptions { get; } = new DatabaseFileOptions();

        /// <summary>
        /// Gets or sets the database schema.
        /// Defaults to <see cref="DefaultSchema"/>.
        /// </summary>
        /// <value>The schema.</value>
        /// <exception cref="ArgumentException">The value is <see langword="null"/> or an empty string("").</exception>
        public string Schema {
            get => this._schema;
            set { 
                if (string.IsNullOrEmpty(value)) {
                    throw new ArgumentException("The schema cannot be null or empty.", nameof(Schema));
                }
                this._schema = value; 
            }
        }
    }
}
