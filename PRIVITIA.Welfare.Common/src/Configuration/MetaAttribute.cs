/*
 * Its Name replaces the property's key segment in the serializer, taking precedence over XmlArray
 * and XmlElement names.
 */
using System;


namespace PRIVITIA.Welfare.Common.Configuration
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class MetaAttribute : Attribute
    {
        public MetaAttribute()
        {
        }

        public string Name
        {
            get;
            set;
        }
    }
}
