/*
 * Base64 of the UTF-8 bytes of a string.
 */
using System;
using System.Text;

namespace PRIVITIA.Welfare.Common.Utilities
{
    public static class Base64Utility
    {
        public static string ToBase64String(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }
    }
}
