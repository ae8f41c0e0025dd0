/*
 * Wraps a field-value object so that its named fields can be read and written as dynamic members
 * or by position. Positional access maps an index to the field description at that position and
 * then works on the field with that name, so both write paths end in the private TrySetMember.
 * Reading a missing field gives null instead of failing, while writing creates a typed field on
 * first use. Values are stored as strings, with dates in round-trip "o" form.
 */
using System;
using System.Dynamic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    public class DynamicFieldValueObject : DynamicObject
    {
        private readonly FieldDescription _fieldDescription;
        private readonly FieldValueObject _fieldValueObject;

        public bool _Selected { get; set; }

        public DynamicFieldValueObject(FieldDescription fieldDescription, FieldValueObject fieldValueObject)
        {
            _fieldDescription = fieldDescription;
            _fieldValueObject = fieldValueObject;
        }

        public FieldValueObject FieldValueObject
        {
            get { return _fieldValueObject; }
        }

        /// <summary>
        /// The index counts entries in the description, not the stored fields: key 2 picks the
        /// third description, and that description's Name selects the stored field. An index past
        /// the end throws.
        /// </summary>
        public object this[int key]
        {
            get
            {
                var fieldDescription = _fieldDescription.ObjectDescription.Skip(key).FirstOrDefault();
                if (fieldDescription == null)
                {
                    throw new InvalidKeyException("");
                }
                var field = _fieldValueObject.Fields.FirstOrDefault(f=>f.Name == fieldDescription.Name);
                return field != null ? field.Value : null;
            }
            set
            {
                var fieldDescription = _fieldDescription.ObjectDescription.Skip(key).FirstOrDefault();
                if (fieldDescription == null)
                {
                    throw new InvalidKeyException("");
                }
                TrySetMember(fieldDescription.Name, value);
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var field = _fieldValueObject.Fields.FirstOrDefault(f => f.Name == binder.Name);
            result = field == null ? null : field.Value;
            // Always reports success, so a member with no stored field reads as null instead of
            // raising a binder error.
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            return TrySetMember(binder.Name, value);
        }

        private bool TrySetMember(string name, object value)
        {
            var field = _fieldValueObject.Fields.FirstOrDefault(f => f.Name == name);
            if (field == null)
            {
                // Assigning null to a field that does not exist yet does nothing, so a field is
                // never created without a type.
                if (value == null)
                {
                    return true;
                }
                // The new field's kind is picked by the short name of the runtime type: only bool,
                // DateTime, int and string can create a field, and anything else, such as a long
                // or a decimal, throws ArgumentException.
                switch (value.GetType().Name)
                {
                    case "Boolean":
                        field = new FieldValueBool { Name = name, Value = value.ToString() };
                        break;
                    case "DateTime":
                        field = new FieldValueDateTime { Name = name, Value = ((DateTime)value).ToString("o") };
                        break;
                    case "Int32":
                        field = new FieldValueInteger { Name = name, Value = value.ToString() };
                        break;
                    case "String":
                        field = new FieldValueString { Name = name, Value = (string)value };
                        break;
                    default:
                        throw new ArgumentException(string.Format("unsupported type: {0}", value.GetType().Name), "value");
                }
                _fieldValueObject.Fields.Add(field);
            }

            // Existing fields accept any value through its ToString form, with no type check; a
            // DateTime becomes its round-trip "o" text, and a bool true becomes "True".
            field.Value = value == null ? null : value is DateTime ? ((DateTime)value).ToString("o") : value.ToString();
            return true;
        }
    }
}
