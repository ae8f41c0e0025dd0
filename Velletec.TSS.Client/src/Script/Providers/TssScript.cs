/*
 * Names a script by its source and opens its content on demand. GetStream invokes the provider
 * each time, so every call may yield a new stream, which the caller is left to dispose.
 */
using System;
using System.IO;

namespace Velletec.TSS.Client.Script.Providers
{
    public class TssScript
    {
        private readonly Func<Stream> _streamProvider;

        public TssScript(string source, Func<Stream> streamProvider)
        {
            if (string.IsNullOrEmpty(source))
                throw new ArgumentException("The source cannot be null or empty.", nameof(source));

            Source = source;
            _streamProvider = streamProvider ?? throw new ArgumentNullException(nameof(streamProvider));
        }

        public string Source { get; }

        public Stream GetStream()
        {
            return _streamProvider.Invoke();
        }
    }
}
