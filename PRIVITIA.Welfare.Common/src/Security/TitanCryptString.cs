/*
 * Encrypts a string (a password kept in configuration) to a text form and back. The text form is
 * a marker followed by the Base64 of a random IV and the AES cipher text. The object holds one
 * string: after Encrypt the text form, after a successful Decrypt the plain text; a Decrypt of a
 * string that is not in the text form returns false and keeps that string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PRIVITIA.Welfare.Common.Security
{
    public class TitanCryptString
    {
        private const string Marker = "{TCS}";
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("PRIVITIA.Welfare.Common.Security.TitanCryptString"));

        private string m_value = string.Empty;

        public void Encrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cryptoStream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                        cryptoStream.Write(plain, 0, plain.Length);
                    }
                    m_value = Marker + Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypts a string made by Encrypt; returns false when it is not one
        /// </summary>
        public bool Decrypt(string cipherText)
        {
            m_value = cipherText;
            if (cipherText == null || !cipherText.StartsWith(Marker, StringComparison.Ordinal))
                return false;
            try
            {
                byte[] data = Convert.FromBase64String(cipherText.Substring(Marker.Length));
                using (Aes aes = Aes.Create())
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    if (data.Length <= iv.Length) return false;
                    Array.Copy(data, iv, iv.Length);
                    aes.Key = Key;
                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                        m_value = Encoding.UTF8.GetString(plain);
                        return true;
                    }
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        public override string ToString()
        {
            return m_value;
        }
    }
}
