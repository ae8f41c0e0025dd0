/*
 * Normalizes cache keys so they contain no spaces, the separator TextCommandParser splits command
 * lines on.
 */
using System;

namespace PRIVITIA.Welfare.Common.MemoryCache
{
    public static class Key
    {
        public static string Safe(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Null or empty", "key");
            }
            return key.Replace(' ', '_');
        }

        public static bool IsSafe(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Null or empty", "key");
            }
            // True only when key contains no space character.
            return key == Safe(key);
        }
    }
}
