/*
 * Wraps another enumerator of cloneable items and returns a fresh Clone of the source's item each
 * time Current is read, so callers never hold the source's objects. Moving, resetting and
 * disposing go straight to the wrapped enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common
{
	/// <summary>
	/// A generic enumerator class that yields deep clones of the object it enumerates.
	/// </summary>
	public class CloningEnumerator<T> : IEnumerator<T>, IEnumerable<T> where T: ICloneable {
		private IEnumerator<T> m_source;
		
		public CloningEnumerator( IEnumerable<T> source ) : this(source.GetEnumerator()) {}
		public CloningEnumerator( IEnumerator<T> source ) {
			m_source = source;
		}

		public T Current {
			get {
				T o=m_source.Current;
				// A null item is returned as null rather than cloned.
				return o!=null ? (T)o.Clone() : o;
			}
		}
		
		public void Dispose() {
			m_source.Dispose();
		}

		object IEnumerator.Current {
			get {
				T o=m_source.Current;
				return o!=null ? (T)o.Clone() : o;
			}
		}
		
		public bool MoveNext() {
			return m_source.MoveNext();
		}
		
		public void Reset() {
			m_source.Reset();
		}
		
		public IEnumerator<T> GetEnumerator() {
			// Returns itself, so every foreach over this object shares one position in the source.
			return this;
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return this;
		}
	}

}
