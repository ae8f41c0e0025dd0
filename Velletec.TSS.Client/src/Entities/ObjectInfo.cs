/*
 * Pairs a security object's Id with its SecurityObjectType; the Id must not be null, and the type
 * is stored as given.
 */
using System;
using Velletec.TSS.Client.Abstractions;

namespace Velletec.TSS.Client.Entities
{
    internal class ObjectInfo : IObjectInfo
    {
        public ObjectInfo(string id, SecurityObjectType type)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Type = type;
        }

        public string Id { get; }

        public SecurityObjectType Type { get; }
    }
}
