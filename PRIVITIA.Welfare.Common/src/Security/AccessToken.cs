/*
 * Builds and checks a signed token string made of three hyphen-separated parts: the Base64 payload
 * JSON, the Base64 signature over that JSON, and a trailing key that is the mak, or "token" when
 * none is given. ToString takes the payload JSON from the base class, signs it with
 * CreateSignature and joins the parts. TryParse splits a string with the regex, decodes the
 * payload, recomputes the signature with the supplied or configured key, and builds an instance
 * only when both signatures match.
 */
namespace PRIVITIA.Welfare.Common.Security
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization.Json;
	using System.Text.RegularExpressions;

	using PRIVITIA.Welfare.Common.Diagnostics;

	public class AccessToken : BearerToken
    {
        private const char GroupSeparator = '-';
        private const int PayloadGroupIndex = 1;
        private const int SignatureGroupIndex = 2;
        private const int MakGroupIndex = 3;
        /// <summary>
        /// Needs exactly three non-empty parts, none containing '.', so a dotted JWT string never
        /// matches and TryParse returns false for it.
        /// </summary>
        private static readonly Regex Regex = new Regex(@"^([^\..]+)-([^\..]+)-([^\..]+)$");

        private readonly string _mak;

        public AccessToken(IDictionary<string, string> payload, byte[] key, string mak = null)
            : base(payload, key)
        {
            this._mak = mak;
        }

        public AccessToken(IDictionary<string, string> payload, string domainId, string mak = null)
            : base(payload, domainId)
        {
            this._mak = mak;
        }

        private AccessToken(string payloadAsJson, byte[] key, string mak = null)
                : base(payloadAsJson, key)
        {
            this._mak = mak;
        }

        public override DateTime Expires
        {
        	get
        	{
                // A missing or non-numeric Token.Expires gives DateTime.MinValue; otherwise the
                // value is read as UTC ticks, as TokenHandler writes them from a UTC
                // DateTimeOffset.
                if (!this.Payload.TryGetValue("Token.Expires", out string value) || !long.TryParse(value, out long ticks))
        		{
        			return DateTime.MinValue;
        		}

                return new DateTime(ticks, DateTimeKind.Utc);
            }
        }

        private string MetaAddressKey
        {
            get
            {
                // A null or empty mak falls back to "token", so the third part is never empty and
                // the string still matches the regex when parsed back.
                return string.IsNullOrEmpty(this._mak) ? "token" : this._mak;
            }
        }

        protected override DataContractJsonSerializer CreateSerializer<T>()
        {
            return new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = false });
        }

        public static string GetMak(string input)
        {
            // Reads the third part without decoding or checking the signature.
            return Get(GetMatch(input), MakGroupIndex);
        }

        public override string ToString()
        {
            string payloadAsJson = this.PayloadAsJson;
            byte[] signature = this.CreateSignature(payloadAsJson);

            string payload = ToBase64(payloadAsJson);
            string signatureString = ToBase64(signature);

            return $"{payload}{GroupSeparator}{signatureString}{GroupSeparator}{this.MetaAddressKey}";
        }

        public static bool TryParse(string input, string domainId, out AccessToken accessToken)
        {
            return TryParse(input, GetKeyFromConfiguration(domainId), out accessToken);
        }

        public static bool TryParse(string input, byte[] key, out AccessToken accessToken)
        {
            accessToken = null;

            Match match = GetMatch(input);
            if (!match.Success)
            {
                return false;
            }

            string payloadAsJson;
            try
            {
                // Invalid Base64 in the first part becomes a false result instead of an exception.
                payloadAsJson = FromBase64(Get(match, PayloadGroupIndex));
            }
            catch (FormatException)
            {
                return false;
            }

            string signature = Get(match, SignatureGroupIndex);

            // Both sides are compared as Base64 strings, and FixedTimeEquals keeps the comparison
            // time independent of where they differ.
            string calculatedSignature = ToBase64(CreateSignature(payloadAsJson, key));
            if (!FixedTimeEquals(signature, calculatedSignature))
            {
                return false;
            }

            string mak = Get(match, MakGroupIndex);
            accessToken = new AccessToken(payloadAsJson, key, mak);
            return true;
        }

        private static Match GetMatch(string input) => Regex.Match(input ?? string.Empty);

        private static string FromBase64(string s) => GetString(Convert.FromBase64String(s));

        private static string ToBase64(string s) => ToBase64(GetBytes(s));

        private static string ToBase64(byte[] bytes) => Convert.ToBase64String(bytes);
    }
}
