/*
 * Signals a query on a property that can't be searched. The two-argument form also lists,
 * comma-separated, the properties of the given type that carry SearchableAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WE.Api.Models.Attributes;

namespace WE.Api.Common.Exceptions
{
    public class PropertyNotSearchableException : QueryException
    {
        public PropertyNotSearchableException(string propertyName) : base($"Property not searchable: {propertyName}")
        {
        }

        public PropertyNotSearchableException(string propertyName, Type type) : base($"Property not searchable: {propertyName}. Searchable properties: {string.Join(",", GetSearchableProperties(type))}")
        {
        }

        /// <summary>
        /// Uses the public properties that GetProperties() returns and keeps only those marked
        /// searchable. If none are marked, nothing follows "Searchable properties: ".
        /// </summary>
        private static IEnumerable<string> GetSearchableProperties(Type type)
        {
            return type.GetProperties().Where(p => Attribute.IsDefined(p, typeof(SearchableAttribute))).Select(p => p.Name);
        }
    }
}
