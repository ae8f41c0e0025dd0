namespace WE.Api.Models.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Provides extension methods for string type.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Determines whether the specified value is contained in the collection reconstructed from the source string.
        /// </summary>
        /// <param name="separatedValues"> Values separated by a separator character. </param>
        /// <param name="value"> The value to check for. </param>
        /// <param name="separator"> A separator character. </param>
        /// <param name="comparer"> The comparer. </param>
        /// <returns> True if the reconstructed collection contains the specified value. </returns>
        public static bool Contains(this string separatedValues, string value, char separator, IEqualityComparer<string> comparer = null)
        {
            var set = SplitToSet(separatedValues, separator, comparer);
            return set.Contains(value ?? string.Empty);
        }

        /// <summary>
        /// Converts the source string to a set.
        /// </summary>
        /// <param name="separatedValues"> Values separated by a separator character. </param>
        /// <param name="separator"> A separator character. </param>
        /// <param name="comparer"> The comparer. </param>
        /// <returns> A set of strings. </returns>
        public static ISet<string> SplitToSet(this string separatedValues, char separator, IEqualityComparer<string> comparer = null)
        {
            var values = !string.IsNullOrEmpty(separatedValues) ? separatedValues.Split(new[] { separator }) : Enumerable.Empty<string>();
            if (comparer == null)
                return new HashSet<string>(values);
            return new HashSet<string>(values, comparer);
        }
    }
}
