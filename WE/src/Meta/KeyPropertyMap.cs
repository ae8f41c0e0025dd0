using System;

namespace WE.Meta
{
    /// <summary>
    /// Maps a property of an object to a meta key for <see cref="MetaPropertyPresenter"/>.
    /// </summary>
    public class KeyPropertyMap
    {
        public string KeyName { get; set; }
        public string PropertyName { get; set; }
        /// <summary>When set, a property holding its default (or <see cref="DefaulValue"/>) is left out.</summary>
        public bool FilterDefault { get; set; }
        /// <summary>The value counted as default; for collections, the item count.</summary>
        public object DefaulValue { get; set; }
        /// <summary>Turns the property value into the value shown.</summary>
        public Func<object, object> Resolver { get; set; }
        /// <summary>When set, the value is itself a meta key to be resolved.</summary>
        public bool ValueIsMetaKey { get; set; }
    }
}
