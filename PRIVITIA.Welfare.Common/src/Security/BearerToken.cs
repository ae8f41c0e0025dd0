/*
 * Base of the signed bearer tokens (AccessToken, Jwt): a payload of string claims, serialized as
 * JSON and signed with HMAC-SHA256 under the domain's token key. The key is the Base64 value of the
 * domain's configuration key Common.Services.IdentityProvider.Token.Key.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;

    using PRIVITIA.Welfare.Common.Configuration;

    public abstract class BearerToken
    {
        public const string TokenKeyConfigurationKey = "Common.Services.IdentityProvider.Token.Key";

        /// <summary>
        /// The HMAC-SHA256 key that CreateSignature(string) uses; the constructor sets it once.
        /// </summary>
        private readonly byte[] _key;

        /// <summary>
        /// The payload is copied into a new dictionary before it is wrapped, so later changes to
        /// the caller's dictionary do not show in the token.
        /// </summary>
        protected BearerToken(IDictionary<string, string> payload, byte[] key)
        {
            this.Payload = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>(payload));
            this._key = key;
        }

        /// <summary>
        /// A configuration value that is not Base64 makes GetKeyFromConfiguration throw
        /// FormatException.
        /// </summary>
        protected BearerToken(IDictionary<string, string> payload, string domainId)
            : this(payload, GetKeyFromConfiguration(domainId))
        {
        }

        /// <summary>
        /// Reads a JSON object whose members are all strings, such as {"sub":"a"}. Jwt.TryParse
        /// reaches this only after it has checked the signature.
        /// </summary>
        protected BearerToken(string payloadAsJson, byte[] key)
        {
            using (var stream = new MemoryStream(GetBytes(payloadAsJson)))
            {
                var payload = (Dictionary<string, string>)this.CreateSerializer<Dictionary<string, string>>().ReadObject(stream);
                this.Payload = new ReadOnlyDictionary<string, string>(payload);
            }
            this._key = key;
        }

        public IReadOnlyDictionary<string, string> Payload { get; }

        /// <summary>
        /// When the token expires (UTC), DateTime.MinValue when the payload does not say
        /// </summary>
        public abstract DateTime Expires { get; }

        /// <summary>
        /// The read-only payload is copied to a Dictionary because the serializer is built for that
        /// type. Each read builds new text, and Jwt.ToString signs exactly this text.
        /// </summary>
        protected string PayloadAsJson
        {
            get
            {
                using (var stream = new MemoryStream())
                {
                    this.CreateSerializer<Dictionary<string, string>>().WriteObject(stream, this.Payload.ToDictionary(p => p.Key, p => p.Value));
                    return GetString(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// UseSimpleDictionaryFormat writes a dictionary as one object, {"key":"value"}, rather
        /// than as an array of Key/Value entries. An override changes both reading and writing.
        /// </summary>
        protected virtual DataContractJsonSerializer CreateSerializer<T>()
        {
            return new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
        }

        protected byte[] CreateSignature(string data) => CreateSignature(data, this._key);

        protected static byte[] CreateSignature(string data, byte[] key)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return hmac.ComputeHash(GetBytes(data));
            }
        }

        /// <summary>
        /// After the length check, every character is compared even once a difference is found. Two
        /// nulls are equal, and null against non-null is not. For example, "ab" against "ac" gives
        /// diff = 'b' ^ 'c' = 1, so the result is false.
        /// </summary>
        protected static bool FixedTimeEquals(string a, string b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }

            if (a.Length != b.Length)
            {
                return false;
            }

            int diff = 0;
            for (int i = 0; i < a.Length; i++)
            {
                diff |= a[i] ^ b[i];
            }

            return diff == 0;
        }

        protected static byte[] GetKeyFromConfiguration(string domainId)
        {
            return Convert.FromBase64String(ConfigurationManager.GetReader(domainId).ReadString(TokenKeyConfigurationKey));
        }

        /// <summary>
        /// Gives the value of a regex group, or null when the match failed.
        /// </summary>
        protected static string Get(Match match, int groupIndex) => match.Success ? match.Groups[groupIndex].Value : null;

        protected static string GetString(byte[] bytes) => Encoding.UTF8.GetString(bytes);

        protected static byte[] GetBytes(string s) => Encoding.UTF8.GetBytes(s);
    }
}
