namespace Velletec.Database.Abstractions {
    using System;

    /// <summary>
    /// Exception pertains when a database which is referenced does not exist.
    /// </summary>
    public class DatabaseDoesNotExistException : ArgumentException {
        /// <summary>
        /// Initializes a new instance of <see cref="DatabaseDoesNotExistException"/> with a message and the parameter name.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="paramName">Parameter name.</param>
        public DatabaseDoesNotExistException(string message, string paramName) : base(message, paramName) {
        }
    }
}
