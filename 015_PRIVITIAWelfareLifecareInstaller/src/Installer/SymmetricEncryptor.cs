/*
 * Decrypts data encrypted with a password: AES-256-CBC whose key is derived from the password with
 * PBKDF2 (Rfc2898, 10000 rounds) over a 16-byte salt; the data is salt | IV | cipher text.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    public class SymmetricEncryptor
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private readonly SecureString _password;

        public SymmetricEncryptor(SecureString password)
        {
            _password = password;
        }

        public byte[] Decrypt(byte[] data)
        {
            var salt = new byte[SaltSize];
            var iv = new byte[IvSize];
            Buffer.BlockCopy(data, 0, salt, 0, SaltSize);
            Buffer.BlockCopy(data, SaltSize, iv, 0, IvSize);
            using (var aes = Aes.Create())
            using (var keyDerivation = new Rfc2898DeriveBytes(PlainPassword(), salt, 10000))
            {
                aes.Key = keyDerivation.GetBytes(32);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                using (var output = new MemoryStream())
                {
                    using (var crypto = new CryptoStream(output, decryptor, CryptoStreamMode.Write))
                    {
                        crypto.Write(data, SaltSize + IvSize, data.Length - SaltSize - IvSize);
                    }
                    return output.ToArray();
                }
            }
        }

        private string PlainPassword()
        {
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(_password);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
