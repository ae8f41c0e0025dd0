/*
 * Computes a 32-bit hash of a string by multiplying the running value by 33 and adding each UTF-8
 * byte, starting from zero.
 */
using System;
using System.Text;

namespace PRIVITIA.Welfare.Common.TSS
{
    public static class Common
    {
        public static uint HashKey(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            uint hash = 0;
            var asciis = new UTF8Encoding().GetBytes(key);
            foreach (byte ch in asciis)
            {
                // Example: "ab" gives 97*33+98 = 3299.
                hash = (hash << 5) + hash + ch;
            }
            return hash;
        }
    }
}
