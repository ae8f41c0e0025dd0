/*
 * Generates random keys: strings of letters and digits drawn from a cryptographic random number
 * generator, usable as ids, cache keys and artifacts.
 */
using System.Security.Cryptography;
using System.Text;

namespace PRIVITIA.Welfare.Common.Security
{
    public class Crypto : ICrypto
    {
        private const int DefaultKeySize = 32;
        private const string KeyCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public string GenerateKey()
        {
            return GenerateKey(DefaultKeySize);
        }

        /// <param name="size">The number of characters of the key</param>
        public string GenerateKey(int size)
        {
            byte[] random = new byte[size];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(random);
            }
            StringBuilder key = new StringBuilder(size);
            foreach (byte b in random)
                key.Append(KeyCharacters[b % KeyCharacters.Length]);
            return key.ToString();
        }
    }
}
