/*
 * Exception for cache failures; CacheServer treats it as a protocol error, answers with its
 * message and closes the connection.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    [Serializable]
    public class MemoryCacheException : Exception
    {
        public MemoryCacheException(string message)
            : base(message)
        {
        }

        public MemoryCacheException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by the runtime when deserializing the exception.
        /// </summary>
        protected MemoryCacheException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
