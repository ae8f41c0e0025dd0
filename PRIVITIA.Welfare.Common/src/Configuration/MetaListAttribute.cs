/*
 * Gives a property's list item type, so the serializer maps it to numbered child keys; it
 * overrides XmlArrayItem.
 */
using System;


namespace PRIVITIA.Welfare.Common.Configuration
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class MetaListAttribute : Attribute
    {
        public MetaListAttribute(Type itemType)
        {
            ItemType = itemType;
        }
        public Type ItemType
        {
            get;
            set;
        }
    }
}
