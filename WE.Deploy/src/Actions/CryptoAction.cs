/*
 * Encrypts or decrypts whole streams or files with AES, using the caller's key and IV. The full
 * result is buffered in memory before it is returned or written to the output file. Both
 * directions use the default AES mode and padding, so decryption needs the same key and IV that
 * encryption used.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace WE.Deploy.Actions
{
  public static class CryptoAction
  {
    public static void Encrypt(string pathIn, string pathOut, byte[] key, byte[] iv)
    {
      using (var streamIn = File.OpenRead(pathIn))
      {
        var data = Encrypt(streamIn, key, iv);
        File.WriteAllBytes(pathOut, data);
      }
    }
    public static byte[] Encrypt(Stream streamIn, byte[] key, byte[] iv)
    {
      using (var aesAlg = Aes.Create())
      {
        if (aesAlg == null)
        {
          throw new Exception("Unable to create AES instance");
        }
        // A key that is not 16, 24 or 32 bytes long, or an IV that is not 16 bytes, makes these
        // setters throw.
        aesAlg.Key = key;
        aesAlg.IV = iv;
        var encryptor = aesAlg.CreateEncryptor();

        using (var output = new MemoryStream())
        {
          // Disposing the CryptoStream before ToArray flushes the final padded block; reading
          // output inside this using would miss it.
          using (var cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
          {
            streamIn.CopyTo(cryptoStream);
          }
          return output.ToArray();
        }
      }
    }

    public static void Decrypt(string pathIn, string pathOut, byte[] key, byte[] iv)
    {
      using (var streamIn = File.OpenRead(pathIn))
      {
        var data = Decrypt(streamIn, key, iv);
        File.WriteAllBytes(pathOut, data);
      }
    }
    public static byte[] Decrypt(Stream streamIn, byte[] key, byte[] iv)
    {
      using (var aesAlg = Aes.Create())
      {
        if (aesAlg == null)
        {
          throw new Exception("Unable to create AES instance");
        }
        aesAlg.Key = key;
        aesAlg.IV = iv;
        var decryptor = aesAlg.CreateDecryptor();

        using (var destination = new MemoryStream())
        {
          // Decryption reads through the input stream, so a wrong key or truncated data fails here
          // when the padding is checked.
          using (var cryptoStream = new CryptoStream(streamIn, decryptor, CryptoStreamMode.Read))
          {
            cryptoStream.CopyTo(destination);
          }
          return destination.ToArray();
        }
      }
    }
  }
}
