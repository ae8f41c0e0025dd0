/*
 * Turns an assembly's embedded resources into scripts. Names that start with prefix and end with
 * postfix, ignoring case, are kept in the order the assembly lists them, each with its resource
 * name as source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Velletec.TSS.Client.Script.Providers
{
    public class AssemblyResourceScriptProvider : TssScriptProvider
    {
        public AssemblyResourceScriptProvider(Assembly assembly, string prefix = "", string postfix = ".imp") : 
            base(CreateTssScripts(assembly, prefix, postfix))
        {
        }

        private static IReadOnlyList<TssScript> CreateTssScripts(Assembly assembly, string prefix, string postfix)
        {
            if (assembly is null)
                throw new ArgumentNullException(nameof(assembly));

            // Null becomes empty, and an empty prefix or postfix matches every name.
            prefix = prefix ?? string.Empty;
            postfix = postfix ?? string.Empty;

            // Streams open lazily: each GetStream call opens the resource again.
            return assembly.GetManifestResourceNames()
                .Where(name =>
                    name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) &&
                    name.EndsWith(postfix, StringComparison.OrdinalIgnoreCase))
                .Select(name => new TssScript(name, streamProvider: () => assembly.GetManifestResourceStream(name)))
                .ToList();
        }
    }
}
