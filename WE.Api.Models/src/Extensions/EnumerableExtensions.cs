namespace WE.Api.Models.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Provides extension methods for IEnumerable type.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Joins messages to a single string.
        /// </summary>
        /// <param name="messages"> The collection of messages. </param>
        /// <returns> Single string containing the messages separated by spaces. </returns>
        public static string JoinMessages(this IEnumerable<string> messages)
        {
            var result = new StringBuilder();
            foreach (var message in messages ?? Array.Empty<string>())
            {
                if (string.IsNullOrWhiteSpace(message))
                    continue;

                if (result.Length > 0)
                    result.Append(" ");
                result.Append(message.EndsWith(".") ? message : message+".");
            }
            return result.ToString();
        }
    }
}
