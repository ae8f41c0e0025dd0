/*
 * Copies one incoming value into a named property of a StateListItem's Item through reflection.
 * The value is converted to the property's type with Convert, and the item is marked Modified when
 * the converted value differs from the one it held before. String, Int16, Int32, Double, Boolean,
 * DateTime and char properties are handled, and any other property type throws
 * NotSupportedException. Conversion errors such as FormatException are left to the caller, and
 * DataGridAdapter.TransferItem catches that one.
 */
using System;
using System.Reflection;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;


namespace PRIVITIA.Welfare.Common.Web
{
    public class DataBinder<T> where T : new()
    {
        #region Methods

        public static void BindToItem(object value, string itemName, StateListItem<T> stateItem)
        {
            // GetProperty finds public properties only and returns null for an unknown itemName,
            // so the next line then throws NullReferenceException.
            PropertyInfo propInfo = stateItem.Item.GetType().GetProperty(itemName);

            // The old value is read before the property is written, so each branch below can
            // compare against it.
            object oldValue = propInfo.GetValue(stateItem.Item, null);
            if (propInfo.PropertyType == typeof(string))
            {
                // Convert.ToString turns null into an empty string, so an old null and a new ""
                // count as equal and the state is left as it is.
                propInfo.SetValue(stateItem.Item, Convert.ToString(value), null);
                if (Convert.ToString(value) != Convert.ToString(oldValue))
                    stateItem.State = ItemState.Modified;
            }
            else if (propInfo.PropertyType == typeof(Int16))
            {
                // An empty input leaves a numeric property and its state untouched. For example, a
                // cleared text box bound to an Int32 keeps the previous number.
                if (value.ToString().Length > 0)
                {
                    // Convert throws FormatException for "abc" and OverflowException for "70000"
                    // in a 16-bit property.
                    propInfo.SetValue(stateItem.Item, Convert.ToInt16(value), null);
                    if (Convert.ToInt16(value) != Convert.ToInt16(oldValue))
                        stateItem.State = ItemState.Modified;
                }
            }
            else if (propInfo.PropertyType == typeof(Int32))
            {
                if (value.ToString().Length > 0)
                {
                    propInfo.SetValue(stateItem.Item, Convert.ToInt32(value), null);
                    if (Convert.ToInt32(value) != Convert.ToInt32(oldValue))
                        stateItem.State = ItemState.Modified;
                }
            }
            else if (propInfo.PropertyType == typeof(Double))
            {
                if (value.ToString().Length > 0)
                {
                    propInfo.SetValue(stateItem.Item, Convert.ToDouble(value), null);
                    if (Convert.ToDouble(value) != Convert.ToDouble(oldValue))
                        stateItem.State = ItemState.Modified;
                }
            }
            else if (propInfo.PropertyType == typeof(Boolean))
            {
                // Boolean has no empty-input check, so "" throws FormatException. State is only
                // ever raised to Modified and never reset here.
                propInfo.SetValue(stateItem.Item, Convert.ToBoolean(value), null);
                if (Convert.ToBoolean(value) != Convert.ToBoolean(oldValue))
                    stateItem.State = ItemState.Modified;
            }
            else if (propInfo.PropertyType == typeof(DateTime))
            {
                propInfo.SetValue(stateItem.Item, Convert.ToDateTime(value), null);
                if (Convert.ToDateTime(value) != Convert.ToDateTime(oldValue))
                    stateItem.State = ItemState.Modified;
            }
            else if (propInfo.PropertyType == typeof(char))
            {
                // A string converts to char only if it has exactly one character, so "ab" throws
                // FormatException.
                propInfo.SetValue(stateItem.Item, Convert.ToChar(value), null);
                if (Convert.ToChar(value) != Convert.ToChar(oldValue))
                    stateItem.State = ItemState.Modified;
            }
            else
            {
                throw new NotSupportedException("Items of type " + propInfo.PropertyType.ToString() + " isn't supported");
            }
        }
		#endregion
    }
}
