using PRIVITIA.Welfare.Common.Security;

namespace Velletec.Security.Cryptography
{
    public static class TitanCryptExtensions
    {
        /// <summary>
        /// The plain text of a value encrypted by TitanCryptString; a value that is not encrypted
        /// comes back as it is.
        /// </summary>
        public static string TitanDecrypt(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var titanCrypt = new TitanCryptString();
            titanCrypt.Decrypt(value);
            return titanCrypt.ToString();
        }
    }
}
