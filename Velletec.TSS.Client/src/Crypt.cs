/*
 * Byte-wise stream cipher: each byte is added to (encrypt) or subtracted from (decrypt), modulo
 * 256, a key byte taken from bits 16–23 of a 32-bit state that is advanced by a multiply-and-add
 * with unsigned wraparound.
 */
using System;

namespace Velletec.TSS.Client;

internal class Crypt
{
    public const int TssKey = 178956970;

    private enum Action
    {
        Noop,
        Encrypt,
        Decrypt
    }

    private readonly uint _key;
    private uint _current;
    private Action _lastAction;

    public Crypt(uint key)
    {
        _key = key;
        _lastAction = Action.Noop;
    }

    public void Encrypt(byte[] data, int length, int offset = 0)
    {
        ResetKey(Action.Encrypt);

        for (var i = 0; i < length; ++i)
        {
            _current = _current * 0x41c64e6du + 12345u;
            var keyByte = (byte)((_current / 0x10000) % 256);
            data[offset + i] = (byte)(data[offset + i] + keyByte);
        }
    }

    public void Decrypt(byte[] data, int length, int offset = 0)
    {
        ResetKey(Action.Decrypt);

        for (var i = 0; i < length; ++i)
        {
            _current = _current * 0x41c64e6du + 12345u;
            var keyByte = (byte)((_current / 0x10000) % 256);
            data[offset + i] = (byte)(data[offset + i] - keyByte);
        }
    }

    /// <summary>
    /// The state restarts from _key only when switching between encrypting and decrypting.
    /// Consecutive calls of the same kind continue one key stream, so chunks must be processed in
    /// the same order on both sides.
    /// </summary>
    private void ResetKey(Action action)
    {
        if (_lastAction == action)
        {
            return;
        }

        _current = _key;
        _lastAction = action;
    }
}
