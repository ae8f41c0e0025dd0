/*
 * Copies the public properties of one T onto another T by reflection. Strings, booleans and ints
 * are assigned directly. A property whose current source value is an IList has the destination's
 * existing list cleared and refilled item by item. Every other property is assigned by reference.
 */
using System;
using System.Reflection;
using System.Collections;

namespace PRIVITIA.Welfare.Common.Reflection
{
    public class Xerox<T>
    {
        public static void CopyMembers(T source, T dest)
        {
            PropertyInfo[] propertyInfos = typeof(T).GetProperties();
            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                // The simple-type test runs first, so a string is never treated as a collection; a
                // null source value fails the IList test and falls through to plain assignment.
                if (IsSimpleValue(propertyInfo))
                    SetSimpleValue(propertyInfo, source, dest);
                else if (IsCollection(propertyInfo, source))
                    SetCollection(propertyInfo, source, dest);
                else
                    SetObject(propertyInfo, source, dest);
            }
        }

        static bool IsSimpleValue(PropertyInfo propertyInfo)
        {
            return propertyInfo.PropertyType.FullName == "System.String" ||
                   propertyInfo.PropertyType.FullName == "System.Boolean" ||
                   propertyInfo.PropertyType.FullName == "System.Int32";
        }

        static void SetSimpleValue(PropertyInfo propertyInfo, object source, object dest)
        {
            propertyInfo.SetValue(dest, propertyInfo.GetValue(source, null), null);
        }

        static bool IsCollection(PropertyInfo propertyInfo, T source)
        {
            return (propertyInfo.GetValue(source, null) as IList) != null;
        }

        /// <summary>
        /// The destination list object itself is kept, so anything already holding it sees the new
        /// contents; the items are shared, not cloned.
        /// </summary>
        static void SetCollection(PropertyInfo propertyInfo, object source, object dest)
        {
            IList destCollection = propertyInfo.GetValue(dest, null) as IList;
            if (destCollection == null)
            {
                SetObject(propertyInfo, source, dest);
                return;
            }
            destCollection.Clear();
            IList sourceCollection = propertyInfo.GetValue(source, null) as IList;
            foreach (object obj in sourceCollection)
                destCollection.Add(obj);
        }

        static void SetObject(PropertyInfo propertyInfo, object source, object dest)
        {
            propertyInfo.SetValue(dest, propertyInfo.GetValue(source, null), null);
        }
    }
}
