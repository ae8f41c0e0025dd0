using System;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    internal static class StringArrayUtil
    {
        /// <summary>
        /// Conveneince method for accessing array using index and throwing
        /// PartsException if idx is inaccessible or value cannot be converted to type.
        /// </summary>
        internal static T Get<T>(this string[] parts, int idx, string message = "")
        {
            if (idx < 0)
            {
                throw new ArgumentException("negative index not supported", "idx");
            }
            try
            {
                return (T)Convert.ChangeType(parts[idx], typeof(T));
            }
            catch (Exception)
            {
                throw new PartsException(message);
            }
        }

        internal static T GetIfPresentOrDefault<T>(this string[] parts, int idx, T defaultValue, string message = "")
        {
            return idx < parts.Length ? parts.Get<T>(idx, message) : defaultValue;
        }
    }
}
