// Stand-in for TitanCLR.Security.Object (the native Titan runtime's open TSS object, proprietary):
// reads and writes the object's own data and links, through 011's ISecurityObject.
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.TSS.Entities;

namespace TitanCLR.Security
{
    public class Object : IDisposable
    {
        private readonly ISecurityObject _object;

        internal Object(ISecurityObject securityObject)
        {
            _object = securityObject;
        }

        public string Id
        {
            get { return _object.Id; }
        }

        public string Read(string section, string key, string defaultValue)
        {
            return _object.Read(section, key, defaultValue, PRIVITIA.Welfare.Common.TSS.Entities.ReadAttribute.Global);
        }

        public int Read(string section, string key, int defaultValue)
        {
            return _object.Read(section, key, defaultValue, PRIVITIA.Welfare.Common.TSS.Entities.ReadAttribute.Global);
        }

        public bool Write(string section, string key, string value)
        {
            return _object.Write(section, key, value, WriteAttribute.Global);
        }

        /// <summary>Gives this object authority over the other (e.g. a role over a user).</summary>
        public bool AddAuthority(Object other)
        {
            return _object.AddAuthority(other._object);
        }

        /// <summary>Makes the other object part of this one (e.g. a role contained in a user).</summary>
        public bool AddContainment(Object other)
        {
            return _object.AddContainment(other._object);
        }

        public ItemList<ObjectInfo> GetAuthorities(string id, ObjectType type, EnumAttribute attribute)
        {
            return new ItemList<ObjectInfo>(_object.GetAuthorities(id, Map.Type(type), Map.Enum(attribute))
                .Select(authority => new ObjectInfo { Id = authority.Id }));
        }

        public ItemList<DataItem> GetDataItems(string section, string key, ReadAttribute attribute)
        {
            return new ItemList<DataItem>(_object.GetDataItems(section, key, Map.Read(attribute))
                .Select(item => new DataItem { Section = item.Section, Key = item.Key, Value = item.Value }));
        }

        public void Dispose()
        {
            _object.Dispose();
        }
    }

    // Stand-in for TitanCLR's enumeration results: a list, released by Dispose.
    public class ItemList<T> : List<T>, IDisposable
    {
        internal ItemList(IEnumerable<T> items) : base(items)
        {
        }

        public void Dispose()
        {
            Clear();
        }
    }

    public class ObjectInfo
    {
        public string Id { get; set; }
    }

    public class DataItem
    {
        public string Section { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
