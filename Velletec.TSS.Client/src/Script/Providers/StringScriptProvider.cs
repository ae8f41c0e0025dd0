/*
 * Offers one script from an in-memory string. Each GetStream call returns a new read-only
 * MemoryStream over the string's UTF-8 bytes, so the script can be read more than once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Velletec.TSS.Client.Script.Providers
{
    public class StringScriptProvider : TssScriptProvider
    {
        public StringScriptProvider(string tssScript, string source = "string") :
            base(CreateTssScripts(tssScript, source))
        {
        }

        private static IReadOnlyList<TssScript> CreateTssScripts(string tssScript, string source)
        {
            // Null or empty text throws here, and TssScript rejects an empty source name.
            if (string.IsNullOrEmpty(tssScript))
                throw new ArgumentException("The TSS script cannot be null or empty.", nameof(tssScript));

            return new List<TssScript>
            {
                new TssScript(source, streamProvider: () =>
                {
                    return new MemoryStream(Encoding.UTF8.GetBytes(tssScript), writable: false);
                })
            };
        }
    }
}
