/*
 * Applies a byte-wise additive stream cipher whose keystream comes from a linear congruential
 * generator seeded with the key.
 */
namespace PRIVITIA.Welfare.Common.TSS
{
    internal class Crypt
    {
        public const int TssKey = 178956970;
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
            for (int i = 0; i < length; ++i)
            {
                // Each step uses bits 16 to 23 of the new state as the key byte; with a seed of 1,
                // the first key byte is 198.
                _current = _current * 1103515245 + 12345;
                byte key = (byte)((_current / 65536) % 256);
                data[offset + i] = (byte)(data[offset + i] + key);
            }
        }

        public void Decrypt(byte[] data, int length, int offset = 0)
        {
            ResetKey(Action.Decrypt);
            for (int i = 0; i < length; ++i)
            {
                _current = _current * 1103515245 + 12345;
                byte key = (byte)((_current / 65536) % 256);
                // Subtraction wraps modulo 256, undoing Encrypt's addition at the same keystream
                // position.
                data[offset + i] = (byte)(data[offset + i] - key);
            }
        }

        /// <summary>
        /// The generator restarts from the key only when switching between Encrypt and Decrypt, so
        /// consecutive calls of the same kind continue one keystream.
        /// </summary>
        private void ResetKey(Action action)
        {
            if (_lastAction != action)
            {
                _current = _key;
                _lastAction = action;
            }
        }

        private enum Action
        {
            Noop,
            Encrypt,
            Decrypt,
        }
    }
}
