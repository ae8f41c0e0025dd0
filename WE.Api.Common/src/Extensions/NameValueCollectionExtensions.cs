using System.Collections.Generic;
using System.Collections.Specialized;
using PRIVITIA.Welfare.Common;

namespace WE.Api.Common.Extensions
{
    /// <summary>Extension methods for <see cref="NameValueCollection"/>.</summary>
    public static class NameValueCollectionExtensions
    {
        /// <summary>
        /// Adds a collection of values to a specific key inside this collection.
        /// </summary>
        /// <param name="source">The source collection.</param>
        /// <param name="name">The name.</param>
        /// <param name="values">The values to add associated with the specified name.</param>
        public static void AddValues(this NameValueCollection source, string name, IEnumerable<string> values)
        {
            if (values != null)
            {
                values.ForEach(value => source.Add(name, value ?? string.Empty));
            }
        }
    }
}
