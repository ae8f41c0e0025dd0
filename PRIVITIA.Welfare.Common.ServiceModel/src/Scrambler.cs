/*
 * Identity keys and artifacts carry their fields scrambled: URL-safe Base64 of the UTF-8 text.
 * Descrambled, the fields are separated by '0'; field 1 is the meta address key (mak) of the
 * identity provider that issued the key.
 */
using System;
using System.Text;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public static class Scrambler
    {
        public static string Scramble(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static string Descramble(string scrambled)
        {
            if (scrambled == null)
            {
                throw new ArgumentNullException("scrambled");
            }
            string base64 = scrambled.Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
