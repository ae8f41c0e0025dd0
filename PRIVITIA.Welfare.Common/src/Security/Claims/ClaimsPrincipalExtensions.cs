/*
 * Extension methods that let code holding a plain IPrincipal query claims and roles without
 * casting. Each method tries to view the principal as a ClaimsPrincipal and delegates to it. If
 * that fails, it returns an empty sequence, null or false instead of throwing, so callers get the
 * same answer as for a principal that has no claims.
 */
namespace PRIVITIA.Welfare.Common.Security.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Claims;
    using System.Security.Principal;

    /// <summary>
    ///     Provides extension methods for working with principals.
    /// </summary>
    public static class ClaimsPrincipalExtensions
    {
        /// <summary>
        ///     Finds for all claim using a predicate.
        /// </summary>
        /// <param name="match">The matching predicate.</param>
        /// <returns>A sequence of claims matching the predicate.</returns>
        public static IEnumerable<Claim> FindAll(this IPrincipal principal, Predicate<Claim> match)
        {
            // The as cast yields null both for a null principal and for a principal that is not a
            // ClaimsPrincipal, so both take the empty branch.
            var theClaimsPrincipal = principal as ClaimsPrincipal;

            if (theClaimsPrincipal == null)
            {
                // Returns a new empty array, so callers can enumerate the result without a null
                // check.
                return new Claim[] { };
            }

            // ClaimsPrincipal.FindAll searches the claims of every identity on the principal, not
            // just the primary one.
            return theClaimsPrincipal.FindAll(match);
        }

        /// <summary>
        ///     Gets all claims of a specific type.
        /// </summary>
        /// <param name="type">The claim type.</param>
        /// <returns>A sequence of claims of the specified type.</returns>
        public static IEnumerable<Claim> FindAll(this IPrincipal principal, string type)
        {
            var theClaimsPrincipal = principal as ClaimsPrincipal;

            if (theClaimsPrincipal == null)
            {
                return new Claim[] { };
            }

            return theClaimsPrincipal.FindAll(type);
        }

        /// <summary>
        ///     Finds the first claim using a predicate.
        /// </summary>
        /// <param name="match">The matching predicate.</param>
        /// <returns>The first matching claim - or null if no matching claim exists.</returns>
        public static Claim FindFirst(this IPrincipal principal, Predicate<Claim> match)
        {
            var theClaimsPrincipal = principal as ClaimsPrincipal;

            if (theClaimsPrincipal == null)
            {
                return null;
            }

            return theClaimsPrincipal.FindFirst(match);
        }

        /// <summary>
        ///     Finds the first claim using a predicate.
        /// </summary>
        /// <param name="match">The matching predicate.</param>
        /// <returns>The first matching claim - or null if no matching claim exists.</returns>
        public static Claim FindFirstOrDefault(this IPrincipal principal, Func<Claim, bool> match)
        {
            // Takes a Func<Claim, bool> where FindFirst takes a Predicate<Claim>, and resolves the
            // match through LINQ instead of through ClaimsPrincipal.
            var theClaimsPrincipal = principal as ClaimsPrincipal;

            if (theClaimsPrincipal == null)
            {
                return null;
            }

            // FirstOrDefault runs over Claims, the combined claims of all identities. It returns
            // null when nothing matches, because Claim is a reference type.
            return theClaimsPrincipal.Claims.FirstOrDefault(match);
        }

        /// <summary>
        ///     Gets the first claim of a specific type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The first matching claim - or null if no matching claim exists.</returns>
        public static Claim FindFirst(this IPrincipal principal, string type)
        {
            var theClaimsPrincipal = principal as ClaimsPrincipal;

            if (theClaimsPrincipal == null)
            {
                return null;
            }

            return theClaimsPrincipal.FindFirst(type);
        }

        /// <summary>
        ///     Determines whether the principal contains a specific claim.
        /// </summary>
        /// <param name="match">The matching predicate.</param>
        /// <returns> True whether a matchin claim exists, otherwise false.</returns>
        public static bool HasClaim(this IPrincipal principal, Predicate<Claim> match)
        {
            var theClaimsPrincipal = principal as ClaimsPrincipal;
            // The null-conditional call gives null for a principal that is not a ClaimsPrincipal,
            // and ?? turns that null into false.
            return theClaimsPrincipal?.HasClaim(match) ?? false;
        }

        /// <summary>
        ///     Determines whether the principal contains a claim with a specific value.
        /// </summary>
        /// <param name="type">The claim type.</param>
        /// <param name="value">The claim value.</param>
        /// <returns>True if a claim with the specific value exists, otherwise false.</returns>
        public static bool HasClaim(this IPrincipal principal, string type, string value)
        {
            var theClaimsPrincipal = principal as ClaimsPrincipal;
            // Uses the same null-to-false pattern as the predicate overload;
            // ClaimsPrincipal.HasClaim does the type and value comparison.
            return theClaimsPrincipal?.HasClaim(type, value) ?? false;
        }

        /// <summary>
        ///     Gets all claims for the principal
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Claim> GetClaims(this IPrincipal principal)
        {
            var theClaimsPrincipal = principal as ClaimsPrincipal;

            if (theClaimsPrincipal == null)
            {
                return new Claim[] { };
            }

            // Claims is returned as is, so it reflects every identity of the principal.
            return theClaimsPrincipal.Claims;
        }

        /// <summary>
        /// Determines whether a principal is in a specific role.
        /// </summary>
        /// <param name="role">The role.</param>
        /// <returns>True if the principal is in the role, otherwise false.</returns>
        public static bool IsInRole(this IPrincipal principal, string role)
        {
            var theClaimsPrincipal = principal as ClaimsPrincipal;
            // IPrincipal declares its own IsInRole with the same signature, so instance-call
            // syntax on an IPrincipal binds to that method and this extension runs only when
            // called as a static method. When it does run, any principal that is not a
            // ClaimsPrincipal yields false.
            return theClaimsPrincipal?.IsInRole(role) ?? false;
        }

        /// <summary>
        ///     Gets the identity (supports both <see cref="ClaimsPrincipal"/> and <see cref="IPrincipal"/>)
        /// </summary>
        /// <returns></returns>
        public static IIdentity GetIdentity(this IPrincipal principal)
        {
            var theClaimsPrincipal = principal as ClaimsPrincipal;
            // For a principal that is not a ClaimsPrincipal, the cast gives null and the ?? falls
            // through to principal.Identity.
            return theClaimsPrincipal?.Identity ?? principal.Identity;
        }

        /// <summary>
        ///     Get claims with role type from <see cref="ClaimsIdentity"/>
        /// </summary>
        public static IEnumerable<Claim> GetRoleClaims(this IPrincipal principal)
        {
            // This is an iterator, so nothing is read until the result is enumerated. Each
            // identity's claims are filtered by that identity's own RoleClaimType, which covers
            // identities that use different role claim types. A principal that is not a
            // ClaimsPrincipal yields an empty sequence.
            var principalWithClaims = principal as ClaimsPrincipal;
            if (principalWithClaims != null)
                foreach (var identity in principalWithClaims.Identities)
                    foreach (var claim in identity.Claims.Where(c => c.Type == identity.RoleClaimType))
                        yield return claim;
        }

        /// <summary>
        ///     Gets all roles (claim value) of a <see cref="ClaimsIdentity"/>
        /// </summary>
        /// <returns>Returns an sequence of role claim values.</returns>
        public static IEnumerable<string> GetRoles(this IPrincipal principal)
        {
            // Maps each role claim to its Value. Duplicates across identities are kept, and
            // evaluation stays deferred.
            return principal.GetRoleClaims().Select(x => x.Value);
        }
    }
}
