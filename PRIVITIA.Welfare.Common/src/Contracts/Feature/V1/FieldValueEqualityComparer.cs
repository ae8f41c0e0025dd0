/*
 * Treats two FieldValue instances as equal when their Name strings match ordinally, and hashes
 * that same Name; hashing a null Name throws.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Contracts.Feature.V1
{
    public class FieldValueEqualityComparer : IEqualityComparer<FieldValue>
    {
        public bool Equals(FieldValue x, FieldValue y)
        {
            // only equals if names are the same
            return x.Name == y.Name;
        }

        public int GetHashCode(FieldValue obj)
        {
            return obj.Name.GetHashCode();
        }
    }
}
