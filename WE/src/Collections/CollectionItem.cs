/*
 * Data contract pairing the MemberOf flag with a typed Item, which only the generic subclass adds.
 */
using System;
using System.Runtime.Serialization;

namespace WE.Collections
{
    [Serializable]
    [DataContract]
    public class CollectionItem
    {
        [DataMember]
        public bool MemberOf { get; set; }
    }

    [Serializable]
    [DataContract]
    public class CollectionItem<T> : CollectionItem
    {
        [DataMember]
        public T Item { get; set; }
    }
}
