using System;
using System.Text;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    /// <summary>
    /// Class to Encrypt and Decrypt the value of the &lt;add key="taxcentreDBPassword"...&gt; element in Web.config.
    /// </summary>
    public class DatabasePasswordObfuscator
    {
        public DatabasePasswordObfuscator()
        {
            m_ulRand = (uint)DateTime.Now.Ticks;
        }

        /// <summary>
        /// Encrypt the password.
        /// </summary>
        /// <param name="password">The value to encrypt.</param>
        /// <param name="base64">
        ///     True to convert the value to base64. Because of some obscure bug in the .Net System.Configuration API it needs
        ///     to be encoded with base64 to avoid
        ///     parsing errors in real-world application.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/> boolean indicating if the password was successfully encrypted.
        /// </returns>
        public bool Encrypt(ref string password, bool base64)
        {
            if (!IsEncrypted(password) && password.Length > 0)
            {
                uint ulKey;  
                int iLen = password.Length + 1;
                ulKey = GenerateKey();

                byte[] pbyData = new byte[4 + iLen];
                Array.Copy(BitConverter.GetBytes(ulKey), pbyData, 4);
                Array.Copy(Encoding.Default.GetBytes(password), 0, pbyData, 4, Encoding.Default.GetBytes(password).Length);
                EncryptData(CRYPT_PUBLIC_KEY, ref pbyData, 0, 4);
                EncryptData(ulKey, ref pbyData, 4, iLen + 4);

                // Convert it to the required end format. It contains stx etx etc... 
                ConvertToString(pbyData, iLen + 4, out password);
                
                // Convert to base64 to prevent it being corrupted down the line
                if (base64)
                {
                    try
                    {
                        password = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Decrypt the config password.
        /// </summary>
        /// <param name="password">
        /// The Encrypted value get from ConfigurationManager.AppSetting["taxcentreDBPassword"]
        /// </param>
        /// <returns>
        /// True if decrypted, False otherwise.
        /// </returns>
        public bool Decrypt(ref string password)
        {
            byte[] local = new byte[4];
            
            if (!IsEncrypted(password))
            {
                try
                {
                    password = Encoding.UTF8.GetString(Convert.FromBase64String(password));

                }
                catch (Exception)
                {
                    return false;
                }
            }

            if (IsEncrypted(password))
            {
                password = password + '\0';
                int iLen = password.Length;
                if (iLen > 10)
                {
                    byte[] pbyData = new byte[iLen / 2 + 1];
                    ConvertToBinary(password, ref pbyData, iLen);
                    DecryptData(CRYPT_PUBLIC_KEY, ref pbyData, 0, 4);
                    Array.Copy(pbyData, local, 4);

                    DecryptData(BitConverter.ToUInt32(local, 0), ref pbyData, 4, iLen / 2 + 1);
                    // Get rid of our 4 byte signature. The last char should be a \0 and is automatically discarded.
                    password = Encoding.Default.GetString(pbyData).Substring(4);
                    password = password.Substring(0, password.IndexOf('\0'));
                    return true;
                }
            }

            return false;
        }

        #region Private

        private uint m_ulRand;

        private uint CRYPT_PUBLIC_KEY = 250539758;

        private byte CRYPT_STX = 123;

        private byte CRYPT_ETX = 125;

        private uint NIBLE_CHAR = 48;

        private uint NIBLE_MASK = 15;
        
        private uint GenerateKey()
        {
            return m_ulRand = (uint)(m_ulRand * 214013ul + 2531011ul);
        }

        private bool IsEncrypted(string password)
        {
            return (password.Length > 0) && (Encoding.Default.GetBytes(password)[0] == CRYPT_STX);
        }

        private void ConvertToBinary(string cszString, ref byte[] pbyData, int iLen)
        {
            for (int iCount = 1; iCount < iLen - 1; iCount = iCount + 2)
            {
                pbyData[iCount / 2] = (byte)(((cszString[iCount + 1] - NIBLE_CHAR) << 4) + (cszString[iCount] - NIBLE_CHAR));
            }
        }

        private void ConvertToString(byte[] pbyData, int iLen, out string rclString)
        {
            int iCount1 = 0;
            int iCount2 = 0;
            byte[] pszBuffer = new byte[(iLen * 2) + 2];
            pszBuffer[iCount1] = CRYPT_STX;
            iCount1++;
            for (int iCount = 0; iCount < iLen; iCount++)
            {
                pszBuffer[iCount1] = (byte)((pbyData[iCount2] & NIBLE_MASK) + NIBLE_CHAR);
                iCount1++;
                pszBuffer[iCount1] = (byte)(((pbyData[iCount2] >> 4) & NIBLE_MASK) + NIBLE_CHAR);
                iCount1++;
                iCount2++;
            }

            pszBuffer[iCount1] = CRYPT_ETX;
            rclString = Encoding.Default.GetString(pszBuffer);
        }

        private void EncryptData(uint ulKey, ref byte[] pbyData, int iStart, int iLength)
        {
            uint ul_seed;
            byte bt;
            ul_seed = ulKey;
            for (int i = iStart; i < iLength; i++)
            {
                ul_seed = ul_seed * 1103515245 + 12345;
                bt = (byte)((ul_seed / 65536) % 256);
                pbyData[i] = (byte)(pbyData[i] - bt);
            }
        }

        private void DecryptData(uint ulKey, ref byte[] pbyData, int iStart, int iLength)
        {
            uint ul_seed = ulKey;
            byte bt;
            for (int i = iStart; i < iLength; i++)
            {
                ul_seed = ul_seed * 1103515245 + 12345;
                bt = (byte)((ul_seed / 65536) % 256);
                pbyData[i] = (byte)(pbyData[i] + bt);
            }
        }

        #endregion Private
    }
}
