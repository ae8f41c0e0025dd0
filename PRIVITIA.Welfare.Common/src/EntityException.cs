/*
 * Defines serializable exception types built on CommonException. The EntityException family marks
 * failed entity validation, and CommonException<T> carries general errors. The generic versions
 * let catch blocks tell failures apart by a type argument, and every constructor passes its
 * message, error code, correlation id or inner exception straight to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace PRIVITIA.Welfare.Common
{
	#region COMMON EXCEPTION HANDLING CLASSES
	/// <summary>
	/// Thrown when validation of specified entity fails in layers that demands valid objects
	/// </summary>
	[Serializable()]
	public class EntityException : CommonException
	{
		public EntityException() : base() {}
		public EntityException(string message) : base(message) {}
		public EntityException(string message, int errorCode) : base(message, errorCode) {}
		public EntityException(string message, Exception inner) : base(message, inner) {}
		public EntityException(string message, int errorCode, System.Exception inner) : base(message, errorCode, inner) {}
		/// <summary>
		/// This protected constructor is the one that binary deserialization calls to rebuild the
		/// exception from SerializationInfo.
		/// </summary>
		protected EntityException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// Thrown when validation of specified entity fails in layers that demands valid objects
	/// </summary>
	[Serializable()]
	public class EntityException<T> : EntityException
	{
		/// <summary>
		/// T is used only to make a distinct type, so catch (EntityException&lt;A&gt;) does not
		/// catch EntityException&lt;B&gt;, while catch (EntityException) catches both.
		/// </summary>
		public EntityException() : base() {}
		public EntityException(string message) : base(message) {}
		public EntityException(string message, int errorCode) : base(message, errorCode) {}
		public EntityException(string message, System.Exception inner) : base(message, inner) {}
		public EntityException(string message, int errorCode, System.Exception inner) : base(message, errorCode, inner) {}
		protected EntityException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}


	/// <summary>
	/// A CommonException for common or assembly wide exceptions
	/// </summary>
	[Serializable()]
	public class CommonException<T> : CommonException
    {
        #region Constructors

        public CommonException() : base()
		{
		}

        public CommonException(string message) : base(message)
		{
		}

        public CommonException(string message, int errorCode) : base(message, errorCode)
        {
        }

        /// <summary>
        /// Only this constructor accepts a correlation id, which goes to the base class with the
        /// message and error code.
        /// </summary>
        public CommonException(string message, int errorCode, string correlationId) : base(message, errorCode, correlationId)
        {
        }

        public CommonException(string message, Exception inner) : base(message, inner)
		{
		}

        public CommonException(string message, int errorCode, System.Exception inner) : base(message, errorCode, inner)
        {
        }

        public CommonException(string message, string correlationId, int errorCode, System.Exception inner) : base(message, correlationId, errorCode, inner)
        {
        }
        
        /// <summary>
        /// This constructor is needed for [Serializable] exceptions to be rebuilt across remoting
        /// or serialization.
        /// </summary>
        protected CommonException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

        #endregion
    }
    #endregion
}
