using System;
using System.IO;
using System.Security.Cryptography;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

public static class CryptAction
{
    public static void Encrypt(string pathIn, string pathOut, byte[] key, byte[] iv)
    {
        using FileStream fIn = File.OpenRead(pathIn);
        var encrypted = Encrypt(fIn, key, iv);
        File.WriteAllBytes(pathOut, encrypted);
    }

    /// <summary>
    /// Encrypt a <seealso cref="Stream"/> and return the output as a byte array
    /// </summary>
    /// <param name="streamIn">Source data</param>
    /// <param name="key">AES Key</param>
    /// <param name="iv">AES Init vector</param>
    /// <returns><seealso cref="byte[]"/> containing encrypted data</returns>
    /// <exception cref="Exception">If Aes instance can't be created</exception>
    public static byte[] Encrypt(Stream streamIn, byte[] key, byte[] iv)
    {
        using var aes = Aes.Create();
        if (aes == null) throw new Exception("Unable to create AES instance");
        aes.Key = key;
        aes.IV = iv;
        var encryptor = aes.CreateEncryptor();
        using var msOut = new MemoryStream();
        using (var cryptoStream = new CryptoStream(msOut, encryptor, CryptoStreamMode.Write))
            streamIn.CopyTo(cryptoStream);

        return msOut.ToArray();
    }

    public static void Decrypt(string pathIn, string pathOut, byte[] key, byte[] iv)
    {
        using FileStream fIn = File.OpenRead(pathIn);
        var decrypted = Decrypt(fIn, key, iv);
        File.WriteAllBytes(pathOut, decrypted);
    }

    /// <summary>
    /// Decrypt a <seealso cref="Stream"/> and return the output as a byte array
    /// </summary>
    /// <param name="streamIn">Encrypted data</param>
    /// <param name="key">AES Key</param>
    /// <param name="iv">AES Init vector</param>
    /// <returns><seealso cref="byte[]"/> containing decrypted data</returns>
    /// <exception cref="Exception">If Aes instance can't be created</exception>
    public static byte[] Decrypt(Stream streamIn, byte[] key, byte[] iv)
    {
        using var aes = Aes.Create();
        if (aes == null) throw new Exception("Unable to create AES instance");
        aes.Key = key;
        aes.IV = iv;
        var decryptor = aes.CreateDecryptor();
        using var msOut = new MemoryStream();
        using (var cryptoStream = new CryptoStream(
                   streamIn,
                   decryptor,
                   CryptoStreamMode.Read))
            cryptoStream.CopyTo(msOut);
        return msOut.ToArray();
    }
}
