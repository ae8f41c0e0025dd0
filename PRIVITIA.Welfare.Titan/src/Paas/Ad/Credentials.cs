/*
 * Carries a user, a password and a domain, and builds such sets with a random password. The static
 * factories fill Password from GeneratePassword. It draws cryptographic random bytes,
 * Base64-encodes them and cuts the text to the requested length. It repeats this until
 * Base64ConformingToPasswordRules finds an upper-case letter, a lower-case letter, and a digit,
 * "/" or "+".
 */
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public class Credentials
    {
        #region Constructors

        public Credentials() { }
        public Credentials(Credentials credentials)
        {
            User = credentials.User;
            Password = credentials.Password;
            Domain = credentials.Domain;
        }

        #endregion

        #region Properties

        public string User { get; set; }
        public string Password { get;  set; }
        public string Domain { get;  set; }

        #endregion

        #region Method

        private const int DefaultPasswordLength = 16;

        /// <summary>
        /// True only when none of the three fields is null or empty.
        /// </summary>
        public bool IsComplete()
        {
            if (string.IsNullOrEmpty(User) ||
                string.IsNullOrEmpty(Password) ||
                string.IsNullOrEmpty(Domain))
            {
                return false;
            }
            return true;
        }

        public static Credentials GetCredentialsRandomPassword(string user, string domain)
        {
            return GetCredentialsRandomPassword(user, domain, DefaultPasswordLength);
        }

        public static Credentials GetCredentialsRandomPassword(string user, string domain, int passwordLength)
        {
            return new Credentials
            {
                User = user,
                Password = GeneratePassword(passwordLength),
                Domain = domain
            };
        }

        private static string GeneratePassword(int size)
        {
            var data = new byte[size];
            var base64Pwd = "";

            // The starting empty string fails the rules, so at least one draw always happens.
            while (!Base64ConformingToPasswordRules(base64Pwd))
            {
                using (var rng = RNGCryptoServiceProvider.Create())
                {
                    rng.GetBytes(data);
                }
                // Base64 of n bytes is never shorter than n characters, so Remove(size) keeps the
                // first size characters: 16 bytes give 24 characters, cut to 16.
                base64Pwd = Convert.ToBase64String(data).Remove(size);
            }
            return base64Pwd;
        }

        private static bool Base64ConformingToPasswordRules(string pwd)
        {
            bool hasUpper = Regex.Match(pwd, "^.*[A-Z].*$", RegexOptions.None).Success;
            bool hasLower = Regex.Match(pwd, "^.*[a-z].*$", RegexOptions.None).Success;
            // "/" and "+" count with the digits, since they are the two non-alphanumeric
            // characters Base64 can produce.
            bool hasDigit = Regex.Match(pwd, "^.*[0-9/+].*$", RegexOptions.None).Success;

            return hasUpper && hasLower && hasDigit;
        }
        #endregion
    }
}
