/*
 * Encrypts and decrypts data with a password: AES-256-CBC under a key derived from the password
 * with PBKDF2 (Rfc2898DeriveBytes, 10000 iterations) and a random salt. The encrypted form is the
 * 16-byte salt, the 16-byte IV, then the cipher text. Decrypting with another password gives a
 * CryptographicException (bad padding) or, rarely, other bytes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace PRIVITIA.Welfare.Common.Security
{
    public class SymmetricEncryptor
    {
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        /// <summary>
        /// The password is turned into a plain string only while a key is being derived.
        /// </summary>
        private readonly SecureString _password;

        public SymmetricEncryptor(SecureString password)
        {
            _password = password ?? throw new ArgumentNullException(nameof(password));
        }

        /// <summary>
        /// A new salt and IV on every call make two encryptions of the same data differ. Each call
        /// pays for the 10000 PBKDF2 iterations.
        /// </summary>
        public byte[] Encrypt(byte[] data)
        {
            byte[] salt = new byte[SaltSize];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            using (Aes aes = CreateAes(salt))
            {
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before output.ToArray so that it writes
                    // the final padded block. With PKCS7 padding, 20 bytes of data give 16 + 16 +
                    // 32 = 64 bytes.
                    using (CryptoStream cryptoStream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(data, 0, data.Length);
                    }
                    return output.ToArray();
                }
            }
        }

        public byte[] Decrypt(byte[] data)
        {
            // The data must hold at least the salt and the IV. Both are 16 bytes, which is also
            // the AES block size.
            if (data.Length < 2 * SaltSize)
                throw new CryptographicException("The data is too short to be encrypted data.");

            byte[] salt = new byte[SaltSize];
            byte[] iv = new byte[SaltSize];
            Array.Copy(data, 0, salt, 0, SaltSize);
            Array.Copy(data, SaltSize, iv, 0, SaltSize);
            // The stored salt lets the same password derive the same key again.
            using (Aes aes = CreateAes(salt))
            {
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // Decrypts everything after the first 32 bytes in one call and removes the
                    // padding.
                    return decryptor.TransformFinalBlock(data, 2 * SaltSize, data.Length - 2 * SaltSize);
                }
            }
        }

        private Aes CreateAes(byte[] salt)
        {
            Aes aes = Aes.Create();
            // This Rfc2898DeriveBytes constructor uses HMAC-SHA1, and 32 bytes make an AES-256
            // key.
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(GetPassword(), salt, Iterations))
            {
                aes.Key = derive.GetBytes(32);
            }
            return aes;
        }

        private string GetPassword()
        {
            // The unmanaged copy is zeroed and freed in finally, even if reading it fails.
            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(_password);
            try
            {
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
