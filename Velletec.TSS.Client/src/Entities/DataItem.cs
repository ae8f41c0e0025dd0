/*
 * Holds an immutable section, key and value triple. The nested Builder copies an existing item and
 * lets Key and Value be replaced while Section stays fixed. Build sends the result through the
 * same constructor checks as any other new item.
 */
using Velletec.TSS.Client.Abstractions;
using System;

namespace Velletec.TSS.Client.Entities
{
    internal class DataItem : IDataItem
    {
        /// <summary>
        /// Section and key must not be null. Build calls this constructor again, so a Builder given
        /// a null key fails at Build. Value may be null.
        /// </summary>
        public DataItem(string section, string key, string value)
        {
            Section = section ?? throw new ArgumentNullException(nameof(section));
            Key = key ?? throw new ArgumentNullException(nameof(key));
            Value = value;
        }

        public string Section { get; }

        public string Key { get; }

        public string Value { get; }

        public sealed class Builder
        {
            private readonly string _section;
            private string _key;
            private string _value;

            public Builder(IDataItem dataItem)
            {
                if (dataItem is null)
                    throw new ArgumentNullException(nameof(dataItem));

                _section = dataItem.Section;
                _key = dataItem.Key;
                _value = dataItem.Value;
            }

            public Builder Key(string key)
            {
                _key = key;
                return this;
            }

            public Builder Value(string value)
            {
                _value = value;
                return this;
            }

            public IDataItem Build()
            {
                return new DataItem(_section, _key, _value);
            }
        }
    }
}
