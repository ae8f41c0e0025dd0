/*
 * Classifies an assembly by the platform its mscorlib reference points to. The referenced
 * mscorlib's public key token is read as a 64-bit number and compared with three fixed values, and
 * a file that is not a managed image is reported as a native binary.
 */
using System;
using System.Reflection;
using System.Linq;

namespace PRIVITIA.Welfare.Common.Reflection
{
    public static class Extensions
    {
        public static AssemblyType GetAssemblyType(this Assembly asm)
        {
            AssemblyName an;
            try
            {
                an = asm.GetReferencedAssemblies().FirstOrDefault(a => String.Compare(a.Name, "mscorlib", true) == 0);
                if (an == null)
                    return AssemblyType.Unknown;
                // BitConverter reads the eight token bytes in the machine's byte order, so the
                // constants below must match that reading.
                ulong PublicKeyToken = BitConverter.ToUInt64(an.GetPublicKeyToken(), 0);
                return PublicKeyToken ==     9934998061407042231
                           ? AssemblyType.FullFramework
                           : PublicKeyToken ==     10266421263669259388
                                 ? AssemblyType.Silverlight
                                 : PublicKeyToken ==     12403532660913773974
                                       ? AssemblyType.CompactFramework
                                       : AssemblyType.Unknown;
            }
            catch (BadImageFormatException)
            {
                return AssemblyType.NativeBinary;
            }
        }
    }
}
