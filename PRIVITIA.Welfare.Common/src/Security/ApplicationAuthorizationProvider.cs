/*
 * Proves a call comes from an application that knows the authorization context, in the manner of
 * the WS-Security password digest: key = Base64(SHA-1(nonce + timestamp + context)), with a random
 * nonce and the UTC time. AuthenticateKey accepts a key only with a timestamp at most
 * MaxClockSkew from now, a nonce not seen before (nonces are kept in the ASP.NET cache under
 * CacheConstants.ReplayNonceCacheKey for twice that long) and a matching digest; else it throws a
 * SecurityException.
 */
using System;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Caching;

namespace PRIVITIA.Welfare.Common.Security
{
    public class ApplicationAuthorizationProvider : IApplicationAuthorizationProvider
    {
        private const string TimestampFormat = "yyyy-MM-ddTHH:mm:ssZ";
        public static readonly TimeSpan MaxClockSkew = TimeSpan.FromMinutes(5);

        public void GenerateValues(string context, out string key, out string nonce, out string timestamp)
        {
            byte[] nonceBytes = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(nonceBytes);
            }
            nonce = Convert.ToBase64String(nonceBytes);
            timestamp = DateTime.UtcNow.ToString(TimestampFormat, CultureInfo.InvariantCulture);
            key = CreateDigest(context, nonceBytes, timestamp);
        }

        public void AuthenticateKey(string context, string key, string nonce, string timestampString)
        {
            DateTime timestamp;
            if (!DateTime.TryParseExact(timestampString, TimestampFormat, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out timestamp)
                || (DateTime.UtcNow - timestamp).Duration() > MaxClockSkew)
            {
                throw new SecurityException("The authorization timestamp is invalid or expired.");
            }

            byte[] nonceBytes;
            try
            {
                nonceBytes = Convert.FromBase64String(nonce ?? string.Empty);
            }
            catch (FormatException)
            {
                throw new SecurityException("The authorization nonce is invalid.");
            }

            if (!string.Equals(key, CreateDigest(context, nonceBytes, timestampString), StringComparison.Ordinal))
            {
                throw new SecurityException("The authorization key is invalid.");
            }

            string replayKey = CacheConstants.ReplayNonceCacheKey + nonce;
            if (HttpRuntime.Cache.Add(replayKey, timestampString, null, DateTime.UtcNow.Add(MaxClockSkew + MaxClockSkew),
                    Cache.NoSlidingExpiration, CacheItemPriority.Normal, null) != null)
            {
                throw new SecurityException("The authorization nonce has been used before.");
            }
        }

        private static string CreateDigest(string context, byte[] nonce, string timestamp)
        {
            byte[] text = Encoding.UTF8.GetBytes(timestamp + context);
            byte[] data = new byte[nonce.Length + text.Length];
            nonce.CopyTo(data, 0);
            text.CopyTo(data, nonce.Length);
            using (SHA1 sha1 = SHA1.Create())
            {
                return Convert.ToBase64String(sha1.ComputeHash(data));
            }
        }
    }
}
