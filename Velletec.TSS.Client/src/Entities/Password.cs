/*
 * Holds a plaintext password and derives hashes from it on each read: a salted bcrypt hash and an
 * uppercase hex MD5 digest. Checking is handed to a supplied validator.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BCrypt.Net;

namespace Velletec.TSS.Client.Entities
{
    public class Password
    {
        /// <summary>
        /// A new salt is generated on every read, so two reads return different strings.
        /// </summary>
        public string HashBCrypt => BCrypt.Net.BCrypt.HashPassword(this._value, BCrypt.Net.BCrypt.GenerateSalt(BcryptWorkload, 'a')); // revision 2a (BCrypt.Net-Next 4 has no SaltRevision)
        /// <summary>
        /// The 16-byte digest becomes 32 uppercase hex characters.
        /// </summary>
        public string HashMd5 => string.Join(string.Empty, MD5.Create()
                                                               .ComputeHash(Encoding.ASCII.GetBytes(this._value))
                                                               .Select(x => x.ToString("X2")).ToArray());

        private readonly string _value;
        /// <summary>
        /// The bcrypt cost is logarithmic: 12 means 2^12 key-expansion rounds.
        /// </summary>
        private const int BcryptWorkload = 12;

        public Password(string value)
        {
            this._value = value;
        }

        public bool Validate(PasswordValidator validator)
        {
            return validator.Validate(this._value);
        }
    }
}
