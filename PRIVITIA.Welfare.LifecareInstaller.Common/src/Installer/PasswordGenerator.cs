/*
 * Builds a password of the given length from 64 characters, using one cryptographic random byte
 * per character. Since 256 is a multiple of 64, byte modulo 64 gives each character four byte
 * values.
 */
using System;
using System.Security.Cryptography;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
public static class PasswordGenerator
{
private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();

private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz123456789_,.";

public static string Generate(int length = 15)
{
    var passwordChars = new char[length];
    var randomBytes = new byte[length];

    Random.GetBytes(randomBytes);

    for (var i = 0; i < length; i++)
    {
        passwordChars[i] = Chars[randomBytes[i] % Chars.Length];
    }

    return new string(passwordChars);
}
}
}
