/*
 * Decides whether the principal on the current execution context may perform a requested action on
 * a resource. CheckAccess first rejects a missing context, a missing or unauthenticated principal,
 * a principal that is not a ClaimsPrincipal, and any resource or action count other than one; each
 * rejection is logged through SecurityLog and thrown as a CommonException carrying the report id.
 * It then turns the resource string into required claims, joined by '|' (any of) or '&' (all of).
 * Each claim is checked against the principal's claims.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Claims;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
  /// <summary>
  /// Description of ClaimsCustomAuthorizationManager.
  /// </summary>
  public class ClaimsCustomAuthorizationManager : ClaimsAuthorizationManager
  {
    #region ClaimsAuthorizationManager overrides

    public override  bool CheckAccess(AuthorizationContext context)
    {
      var currentOperationExecutionContext = ExecutionContextLocator.ExecutionContext;

      if (currentOperationExecutionContext == null)
      {
        var reportId = new SecurityLog(GetType().Name, ConfigurationManager.SystemDomain.DomainId).ReportError("ExecutionContext is missing.");
        throw new CommonException("ExecutionContext is missing.", Diagnostics.ExceptionCategory.Security, reportId);
      }

      if (currentOperationExecutionContext.CurrentPrincipal == null)
      {
        var reportId = new SecurityLog(GetType().Name, ConfigurationManager.SystemDomain.DomainId).ReportError("Principal is missing.");
        throw new CommonException("Principal is missing.", Diagnostics.ExceptionCategory.Security, reportId);
      }

      if (!currentOperationExecutionContext.CurrentPrincipal.Identity.IsAuthenticated)
      {
        var reportId = new SecurityLog(GetType().Name, ConfigurationManager.SystemDomain.DomainId).ReportError("Identity not authenticated");
        throw new CommonException("Identity not authenticated", Diagnostics.ExceptionCategory.Security, reportId);
      }

      // Only the first resource and action are read further on, so any other count is treated as a
      // configuration error rather than silently ignored.
      if (context.Resource.Count != 1 || context.Action.Count != 1)
      {
        var reportId = new SecurityLog(GetType().Name, ConfigurationManager.SystemDomain.DomainId).ReportError("Configuration error, illegal number of resource or action parameters");
        throw new CommonException("Configuration error, illegal number of resource or action parameters", Diagnostics.ExceptionCategory.Security, reportId);
      }

      var principal = currentOperationExecutionContext.CurrentPrincipal as ClaimsPrincipal;
      if (principal == null)
      {
        var reportId = new SecurityLog(GetType().Name, ConfigurationManager.SystemDomain.DomainId).ReportError("Missing claims principal");
        throw new CommonException("Missing claims principal", Diagnostics.ExceptionCategory.Security, reportId);
      }

      var resource = context.Resource.First();
      var action = context.Action.First();

      // The resource claim's value holds the expression to parse, such as "a|b" or
      // "Type=role$Value=admin", so its type must be Name.
      if (resource.Type != ClaimTypes.Name)
      {
        var reportId = new SecurityLog(GetType().Name, ConfigurationManager.SystemDomain.DomainId).ReportError("Configuration error, unknown resource type");
        throw new CommonException("Configuration error, unknown resource type", Diagnostics.ExceptionCategory.Security, reportId);
      }

      // '|' is tested before '&', so "a|b&c" splits only on '|': "b&c" then becomes a single
      // resource and its '&' is never read as all-of.
      var claims = new Collection<Claim>();

      //OneOf.
      if (resource.Value.IndexOf("|", StringComparison.InvariantCultureIgnoreCase) >= 0)
      {
        // The same action is paired with every split resource.
        claims = GetClaims(resource.Value, '|', claims, action.Value);
        return HasOneClaim(principal, claims);
      }

      //AllOf.
      if (resource.Value.IndexOf("&", StringComparison.InvariantCultureIgnoreCase) >= 0)
      {
        claims = GetClaims(resource.Value, '&', claims, action.Value);
        return HasAllClaims(principal, claims);
      }

      //Unary.
      claims.Add(CreateClaim(resource.Value, action.Value));
      return HasAllClaims(principal, claims);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Adds claims to the passed collection rather than a new one, and returns that same instance.
    /// </summary>
    private static Collection<Claim> GetClaims(string resource, char separator, Collection<Claim> claims, string action)
    {
      //Get all claims.
      var multipleResources = resource.Split(separator);
      foreach (var singleResource in multipleResources)
        claims.Add(CreateClaim(singleResource, action));

      return claims;
    }

    private static bool HasOneClaim(ClaimsPrincipal principal, System.Collections.Generic.IEnumerable<Claim> claims)
    {
      return claims.Any(claim => HasClaim(principal, claim));
    }

    private static bool HasAllClaims(ClaimsPrincipal principal, System.Collections.Generic.IEnumerable<Claim> claims)
    {
      return claims.All(claim => HasClaim(principal, claim));
    }

    /// <summary>
    /// The matching rule depends on the claim's type and on whether a value was parsed.
    /// </summary>
    private static bool HasClaim(ClaimsPrincipal principal, Claim claim)
    {
      // Default claims (uri or function), use the [ClaimType,ClaimValue] pair.
      if (claim.Type == ClaimTypes.Uri || claim.Type == "http://schemas.zaltaria.net/2013/03/identity/claims/function") return principal.HasClaim(claim.Type, claim.Value);
      // Other claims - use HasClaim(Predicate) instead, matching on the value if one is given.
      if (!string.IsNullOrEmpty(claim.Value)) return principal.HasClaim(c => c.Type == claim.Type.ToLowerInvariant() && c.Value == claim.Value);
      // Type-only check: "Type=role" gives type "role" and an empty value, which matches any
      // principal claim whose type ends with "role", ignoring case.
      return principal.HasClaim(c => c.Type.EndsWith(claim.Type, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Contains("Type") looks anywhere in the string, while the parsers below use StartsWith. A
    /// resource such as "/Types" therefore gets a Uri claim with the whole string as its value.
    /// </summary>
    private static Claim CreateClaim(string resource, string action)
    {
      //If the current resource is entered in new format.
      if (resource.Contains("Type"))
        return new Claim(GetClaimType(resource), GetClaimValue(resource));

      //If the passed action is empty - create default claim.
      if (string.IsNullOrEmpty(action))
        return new Claim(GetClaimType(resource), GetClaimValue(resource));

      //If the action is a Welfare function.
      if (!action.StartsWith("http"))
        return new Claim("http://schemas.zaltaria.net/2013/03/identity/claims/function", $"{resource}+{action}");

      //Default claim - normal (HttpWeb) verb.
      return new Claim(action, resource);
    }

    /// <summary>
    /// "Type=role$Value=admin" splits on '$' to "Type=role", then on '=' to "role", which is
    /// lowercased. A bare "Type=Role" keeps its case, giving "Role".
    /// </summary>
    private static string GetClaimType(string resource)
    {
      //If the resource contains a claim type.
      if (resource.StartsWith("Type") && resource.Contains("$Value="))
        return resource.Split('$')[0].Split('=')[1].ToLowerInvariant();

      //Not default claim type, but anyway uses the new format - eg. can happen for action "Post". (get|post).
      if (resource.StartsWith("Type"))
        return resource.Split('=')[1];

      //Default claim type.
      return ClaimTypes.Uri;
    }

    /// <summary>
    /// "Type=role$Value=admin" gives "admin". A "Type..." resource with no "$Value=" gives an empty
    /// value, which makes HasClaim fall back to its type-suffix match.
    /// </summary>
    private static string GetClaimValue(string resource)
    {
      //If the current resource is entered in new format.
      if (resource.StartsWith("Type=") && resource.Contains("$Value="))
        return resource.Split('$')[1].Split('=')[1];

      //Not default claim type, but anyway uses the new format - eg. can happen for action "Post". (get|post).
      if (resource.StartsWith("Type"))
        return string.Empty;

      //Default claim type.
      return resource;
    }

    #endregion
  }
}
