/*
 * Signals a query that names a property the target type doesn't have. With a type, the message
 * lists all of that type's public property names, e.g. "Unknown property: x. Valid properties:
 * Id,Name".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WE.Api.Common.Exceptions
{
    public class UnknownPropertyException : QueryException
    {
        public UnknownPropertyException(string propertyName) : base($"Unknown property: {propertyName}")
        {
        }

        public UnknownPropertyException(string propertyName, Type type) : base($"Unknown property: {propertyName}. Valid properties: {string.Join(",", GetValidProperties(type))}")
        {
        }

        /// <summary>
        /// Unlike the searchable list, this applies no attribute filter, so every public property
        /// counts as valid.
        /// </summary>
        private static IEnumerable<string> GetValidProperties(Type type)
        {
            return type.GetProperties().Select(p => p.Name);
        }
    }
}
