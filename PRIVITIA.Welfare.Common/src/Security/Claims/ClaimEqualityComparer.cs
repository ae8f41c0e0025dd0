/*
 * Treats two claims as equal when their subject names, issuers, original issuers, types and values
 * all match. This lets claims held in different objects be deduplicated or looked up in hashed
 * collections. GetHashCode combines the same fields with XOR.
 */
namespace PRIVITIA.Welfare.Common.Security.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Security.Claims;

    /// <summary>
    ///     Provides a method for performing equality comparisons between two <see cref="Claim"/>
    ///     objects.
    /// </summary>
    public class ClaimEqualityComparer : IEqualityComparer<Claim>
    {
        /// <summary>
        /// Check if two claims are equal
        /// </summary>
        /// <param name="x">The first <see cref="Claim"/> instance that should be compared.</param>
        /// <param name="y">The second <see cref="Claim"/> instance that should be compared.</param>
        /// <returns>True if both instance are equal</returns>
        public bool Equals(Claim x, Claim y)
        {
            // Subjects match when both are null, or when both are present and their Name strings
            // are equal by ordinal comparison. A null subject on only one side makes the claims
            // unequal. For example, subjects named "a" and "A" differ.
            if ((x.Subject != null && y.Subject != null && x.Subject.Name == y.Subject.Name) ||
                (x.Subject == null && y.Subject == null))
            {
                // The four string fields are compared with ==, which is ordinal and case-sensitive
                // and treats two nulls as equal.
                if (x.Issuer == y.Issuer &&
                    x.OriginalIssuer == y.OriginalIssuer &&
                    x.Type == y.Type &&
                    x.Value == y.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get hashcode as combination of Subject.Name, Issuer, OriginalIssuer, Type and Value properties.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Security.Claims.Claim"></see> for which a hash code is to be returned. </param>
        /// <returns>
        /// A hash code for the specified object. 
        /// Get hashcode as combination of Subject.Name, Issuer, OriginalIssuer, Type and Value properties.
        /// </returns>
        public int GetHashCode(Claim obj)
        {
            // Protect from null exceptions
            var subject = obj.Subject != null ? obj.Subject.Name != null ? obj.Subject.Name.GetHashCode() : 1 : 0;
            return subject ^
                   obj.Issuer.GetHashCode() ^
                   obj.OriginalIssuer.GetHashCode() ^
                   obj.Type.GetHashCode() ^
                   obj.Value.GetHashCode();
        }
    }
}
