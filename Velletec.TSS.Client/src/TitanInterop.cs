/*
 * Hashes a string over its UTF-8 bytes as hash = hash * 33 + byte, with 32-bit wraparound; a null
 * key throws.
 */
using System;
using System.Text;

namespace Velletec.TSS.Client;

internal static class TitanInterop
{
    public static uint HashKey(string key)
    {
        if (key is null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        uint hash = 0;
        foreach (var b in new UTF8Encoding().GetBytes(key))
        {
            // For "ab": 97, then 97 * 33 + 98 = 3299.
            hash = (hash << 5) + hash + b;
        }

        return hash;
    }
}
