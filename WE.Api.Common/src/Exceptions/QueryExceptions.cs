using System;

namespace WE.Api.Common.Exceptions
{
    /// <summary>Represents an <see cref="Exception" /> when something gets wrong with a query.</summary>
    public class QueryException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryException" /> class.
        /// </summary>
        public QueryException(string message) : base(message)
        {
        }
    }

    /// <summary>Represents an <see cref="Exception" /> when a value of a condition is not surrounded by single quotes.</summary>
    public class ConditionValueSingleQuotesMissingException : QueryException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionValueSingleQuotesMissingException" /> class.
        /// </summary>
        /// <param name="value">The value of condition.</param>
        public ConditionValueSingleQuotesMissingException(string value) : base($"Condition value must be surrounded by single quotes: {value}")
        {
        }
    }

    /// <summary>Represents an <see cref="Exception" /> when a condition is invalid.</summary>
    public class InvalidConditionException : QueryException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidConditionException" /> class.
        /// </summary>
        /// <param name="condition">Code snippet of condition.</param>
        public InvalidConditionException(string condition) : base($"Invalid condition: {condition}")
        {
        }
    }

    /// <summary>Represents an <see cref="Exception" /> when the raw value of a condition value cannot be converted into expected value type.</summary>
    public class InvalidConditionValueException : QueryException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidConditionValueException" /> class.
        /// </summary>
        /// <param name="rawValue">The raw value of condition.</param>
        public InvalidConditionValueException(string rawValue) : base($"Invalid condition value: {rawValue}")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidConditionValueException" /> class.
        /// </summary>
        /// <param name="rawValue">The raw value of condition.</param>
        /// <param name="expectedType">Expected value type.</param>
        public InvalidConditionValueException(string rawValue, Type expectedType) : base($"Invalid condition value: {rawValue}. The value cannot be converted to: {expectedType.Name}")
        {
        }
    }
}
