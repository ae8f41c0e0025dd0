namespace Velletec.Database.Abstractions {
    using System;

    /// <summary>
    /// Exception relates to when a database with the same name already exists.
    /// </summary>
    public class DatabaseAlreadyExistsException : ArgumentException {
        /// <summary>
        /// Initializes a new instance of <see cref="DatabaseAlreadyExistsException"/> with a message and the parameter name.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="paramName">Parameter name.</param>
        public DatabaseAlreadyExistsException(string message, string paramName) : base(message, paramName) {
        }
    }
}
