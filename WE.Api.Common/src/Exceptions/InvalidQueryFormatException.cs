/*
 * Reports a malformed query. Every message begins with "Invalid query format: ", followed by the
 * query text.
 */
using System.Collections.Generic;
using System.Linq;

namespace WE.Api.Common.Exceptions
{
    public class InvalidQueryFormatException : QueryException
    {
        public InvalidQueryFormatException(string query) : base($"Invalid query format: {query}")
        {
        }

        /// <summary>
        /// Fills the format's placeholders with the conditions in order. For example, "{0}={1}"
        /// with ["a","b"] gives "a=b". If there are fewer conditions than placeholders,
        /// string.Format throws.
        /// </summary>
        public InvalidQueryFormatException(string queryFormat, IEnumerable<string> conditions) : this(string.Format(queryFormat, conditions.Select(c => (object)c).ToArray()))
        {
        }
    }
}
