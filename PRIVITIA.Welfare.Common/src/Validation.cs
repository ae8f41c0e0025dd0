/*
 * Design-by-contract assertions: each throws when its condition does not hold.
 */
using System;

namespace PRIVITIA.Welfare.Common.DesignByContract
{
    public static class Validation
    {
        /// <summary>
        /// Fails only on null or empty; a whitespace-only string passes, because IsNullOrEmpty does
        /// not trim.
        /// </summary>
        public static void AssertNotEmpty(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("Value must not be null or empty.");
        }

        /// <summary>
        /// Throws InvalidOperationException, not ArgumentException, so a caller catching one type
        /// will not catch the other.
        /// </summary>
        public static void AssertNotNull(object value, string message)
        {
            if (value == null)
                throw new InvalidOperationException(message);
        }
    }
}
