/*
 * A JSON Web Token signed with HS256: Base64url of the header, of the payload's JSON and of the
 * HMAC-SHA256 signature of the first two, joined by dots.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    public class Jwt : BearerToken
    {
        /// <summary>
        /// The header is encoded from this exact text each time ToString runs.
        /// </summary>
        private const string Header = "{\"alg\":\"HS256\",\"typ\":\"JWT\"}";

        public Jwt(IDictionary<string, string> payload, byte[] key)
            : base(payload, key)
        {
        }

        public Jwt(IDictionary<string, string> payload, string domainId)
            : base(payload, domainId)
        {
        }

        /// <summary>
        /// Only TryParse builds a token from JSON, and only after the signature matches.
        /// </summary>
        private Jwt(string payloadAsJson, byte[] key)
            : base(payloadAsJson, key)
        {
        }

        /// <summary>
        /// Reads the exp claim first, as Unix seconds, so "60" gives one minute after the epoch.
        /// Otherwise it reads Token.Expires as DateTime ticks. A missing or non-numeric value falls
        /// through to the next case.
        /// </summary>
        public override DateTime Expires
        {
            get
            {
                if (this.Payload.TryGetValue("exp", out string exp) && long.TryParse(exp, out long seconds))
                {
                    return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
                }

                if (this.Payload.TryGetValue("Token.Expires", out string value) && long.TryParse(value, out long ticks))
                {
                    return new DateTime(ticks, DateTimeKind.Utc);
                }

                return DateTime.MinValue;
            }
        }

        public override string ToString()
        {
            // The signature covers the encoded header and payload joined by a dot, exactly as they
            // are emitted.
            string content = ToBase64Url(GetBytes(Header)) + "." + ToBase64Url(GetBytes(this.PayloadAsJson));
            return content + "." + ToBase64Url(this.CreateSignature(content));
        }

        public static bool TryParse(string input, string domainId, out Jwt jwt)
        {
            jwt = null;
            string[] parts = (input ?? string.Empty).Split('.');
            // Checking for three parts first means input that cannot be a token never reads the
            // domain's key configuration.
            return parts.Length == 3 && TryParse(input, GetKeyFromConfiguration(domainId), out jwt);
        }

        public static bool TryParse(string input, byte[] key, out Jwt jwt)
        {
            jwt = null;
            string[] parts = (input ?? string.Empty).Split('.');
            if (parts.Length != 3)
            {
                return false;
            }

            // The signature is recomputed over the received encoded text, not over re-encoded
            // JSON, so whitespace and key order do not matter. It is checked before anything is
            // decoded.
            string signature = ToBase64Url(CreateSignature(parts[0] + "." + parts[1], key));
            if (!FixedTimeEquals(signature, parts[2]))
            {
                return false;
            }

            // Bad Base64url gives a FormatException, and JSON that is not a string-to-string
            // object gives a SerializationException. Both make TryParse return false with jwt left
            // null.
            try
            {
                jwt = new Jwt(GetString(FromBase64Url(parts[1])), key);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (SerializationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Base64url drops the padding and maps + to - and / to _.
        /// </summary>
        private static string ToBase64Url(byte[] bytes) =>
            Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static byte[] FromBase64Url(string s)
        {
            string base64 = s.Replace('-', '+').Replace('_', '/');
            // Restores the padding. A length of 6 gives (4 - 2) % 4 = 2 '=' characters, and a
            // length of 8 gives 0. A length of 4n+1 cannot be decoded and throws FormatException.
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
