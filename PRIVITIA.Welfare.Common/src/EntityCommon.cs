/*
 * Provides forward-only typed readers and a reflection-based comparer for entities. EntityReader
 * is both the sequence and its own enumerator, so a foreach loop drives the subclass's MoveNext
 * and Current directly, and disposing the reader calls Close. EntityCollectionReader adapts an
 * in-memory collection to that shape. EntityComparer orders two objects by a list of property
 * names, where the first property that differs decides.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Reflection;
using System.CodeDom.Compiler;

using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.Common
{
	#region Entity reader

	/// <summary>
	/// GetEnumerator returns this instance, so a reader can be enumerated only once, and two loops
	/// over it share one position.
	/// </summary>
	public abstract class EntityReader<T> : System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.IEnumerator<T> where T : new()
	{
		#region Abstraction. Methods/Properties to-be-implemented by concrete class

		/// <summary>
		/// Method to-be-overrided. Close current reader, release external resources.
		/// Please put cleanup code inside.
		/// You don't have to call this method explicitly, if you use reader in the
		/// "using (IReader){}" code block. Close will be called on Dispose()
		///</summary>
		public virtual void Close()
		{

		}

		/// <summary>
		/// Method to-be-overrided
		///</summary>
		public virtual T Current
		{
			get
			{
				return default(T);
			}
		}

		/// <summary>
		/// Method to-be-overrided
		///</summary>
		public virtual bool MoveNext()
		{
			return false;
		}
		#endregion

		#region implements IDispose

		/// <summary>
		/// Dispose only calls Close, so subclasses put their cleanup in Close and still get it at
		/// the end of a using block.
		/// </summary>
		public void Dispose()
		{
			Close();
		}
		#endregion

		#region Implements IEnumerable

		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			return this;
		}

		#endregion

		#region Explicit implements System.Collections.Generic.IEnumerator<T>
		System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
		{
			return this;
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				return (this as System.Collections.Generic.IEnumerator<T>).Current;
			}
		}

		bool System.Collections.IEnumerator.MoveNext()
		{
			return this.MoveNext();
		}

		void System.Collections.IEnumerator.Reset()
		{
			// Reset always throws InvalidOperationException, because a reader cannot be rewound.
			throw new System.InvalidOperationException();
		}

		T System.Collections.Generic.IEnumerator<T>.Current
		{
			get
			{
				return Current;
			}
		}
		#endregion

	}

	/// <summary>
	/// A generic typed entity reader that wraps an in-memory collection.
	/// </summary>
	public class EntityCollectionReader<T> : EntityReader<T> where T : new()
	{
		#region Constructors

		/// <summary>
		/// Construct a new EntityCollectionReader
		/// </summary>
		/// <param name="collection">The collection that will be wrapped in a reader. Not a collection that uses external resources as they need to be disposed manually</param>
		public EntityCollectionReader(System.Collections.Generic.IEnumerable<T> collection)
		{
			// Any collection that implements IDisposable is rejected, because this reader's Close
			// never disposes the wrapped collection.
			if(collection is IDisposable)
				throw new ApplicationException("The EntityCollectionReader class should only be used on collections that do not use external resources");
			else
			{
				this._enumerator = collection.GetEnumerator();
				// Reset is called on the new enumerator, so this constructor throws for
				// enumerators that do not support Reset.
				this._enumerator.Reset();

			}
		}

		#endregion

		#region Private vars

		/// <summary>
		/// The wrapped enumerator supplies all state; Current and MoveNext just forward to it.
		/// </summary>
		System.Collections.Generic.IEnumerator<T> _enumerator;
		#endregion

		#region Overriden methods
		/// <summary>
		/// Get current
		/// </summary>
		public override T Current
		{
			get
			{
				return _enumerator.Current;
			}
		}

		/// <summary>
		/// Move to next
		/// </summary>
		public override bool MoveNext()
		{
			return _enumerator.MoveNext();
		}

		#endregion
	}

	#endregion

    /// <summary>
    /// Compares two entities by the values of the given properties, in order.
    /// </summary>
    public class EntityComparer<T>
    {
        private string[] _properties;

        public EntityComparer(string[] properties)
        {
            // The names are copied, so later changes to the caller's array do not affect this
            // comparer.
            this._properties = new string[properties.Length];
            Array.Copy(properties, this._properties, properties.Length);
        }

        public int Compare(T x, T y)
        {
            // r is returned unchanged when there are no properties, so an empty list treats every
            // pair as equal.
            int r = 0;

            foreach (string selector in _properties)
            {
                // Each property is looked up on the object's runtime type; an unknown name yields
                // null here, and the GetValue call below then throws NullReferenceException.
                System.Reflection.PropertyInfo px = x.GetType().GetProperty(selector);
                System.Reflection.PropertyInfo py = y.GetType().GetProperty(selector);

                object vx = px.GetValue(x, null);
                object vy = py.GetValue(y, null);
 
                // The comparison branch is chosen by x's property type only, and y's value is
                // converted to match it.
                if (px.PropertyType == typeof(string))
                {
                    // A null string converts to an empty string, so null and "" compare equal.
                    r = Convert.ToString(vx).CompareTo(Convert.ToString(vy));
                }
                else if (px.PropertyType == typeof(short))
                {
                    if (Convert.ToInt16(vx) > Convert.ToInt16(vy))
                        r = 1;
                    else if (Convert.ToInt16(vx) < Convert.ToInt16(vy))
                        r = -1;
                }
                else if (px.PropertyType == typeof(int))
                {
                    if (Convert.ToInt32(vx) > Convert.ToInt32(vy))
                        r = 1;
                    else if (Convert.ToInt32(vx) < Convert.ToInt32(vy))
                        r = -1;
                }
                else if (px.PropertyType == typeof(double))
                {
                    if (Convert.ToDouble(vx) > Convert.ToDouble(vy))
                        r = 1;
                    else if (Convert.ToDouble(vx) < Convert.ToDouble(vy))
                        r = -1;
                }
                else if (px.PropertyType == typeof(bool))
                {
                    // For booleans, true sorts after false.
                    if (Convert.ToBoolean(vx) != Convert.ToBoolean(vy))
                    {
                        if (Convert.ToBoolean(vx))
                            r = 1;
                        else
                            r = -1;
                    }
                }
                else if (px.PropertyType == typeof(DateTime))
                {
                    if (Convert.ToDateTime(vx) > Convert.ToDateTime(vy))
                        r = 1;
                    else if (Convert.ToDateTime(vx) < Convert.ToDateTime(vy))
                        r = -1;
                }
                else if (px.PropertyType == typeof(char))
                {
                    if (Convert.ToChar(vx) > Convert.ToChar(vy))
                        r = 1;
                    else if (Convert.ToChar(vx) < Convert.ToChar(vy))
                        r = -1;
                }
                else if (vx is IComparable)
                {
                    // Other types fall back to IComparable on x's value; a null x value is not
                    // IComparable and ends in the NotSupportedException below.
                    r = ((IComparable)vx).CompareTo(vy);
                }
                else
                {
                    throw new NotSupportedException("Properties of type " + px.PropertyType.ToString() + " isn't supported");
                }

                // The first property that differs decides. For example, with properties
                // {"Name","Age"}, equal names and ages 30 and 25 give 1.
                if (r != 0)
                    break;
            }

            return r;
        }
    }
}
