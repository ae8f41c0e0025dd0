using System;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Security.Principal;
using PRIVITIA.Welfare.Common.DesignByContract;
using PRIVITIA.Welfare.Common.Security;
using ExecutionContext = PRIVITIA.Welfare.Common.ExecutionContext;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
  /// <summary>
  /// WCF authorization policy.
  /// </summary>
  public class AuthorizationPolicy : IAuthorizationPolicy
  {
    #region IAuthorizationPolicy Members

    /// <summary>
    /// Called when the evaluation of the AuthorizationPolicy happens.
    /// </summary>
    public bool Evaluate(EvaluationContext evaluationContext, ref object state)
    {
      IPrincipal principal = null;

      if (CurrentOperation.HasExecutionContext)
        principal = CurrentOperation.ExecutionContext.CurrentPrincipal;
      else
      {
        // Exception: Anonymous operations
        // Anonymous principal is set on current execution context, even if the principal
        // is null, in the call channel binder.

        //Set an anonymous identity.
        principal = new AnonymousPrincipal();
      }

      evaluationContext.Properties["Principal"] = principal;
      return true;
    }

    #endregion IAuthorizationPolicy Members

    public ClaimSet Issuer
    {
      get { return ClaimSet.System; }
    }

    public string Id
    {
      get { return m_id.ToString(); }
    }

    /// <summary>
    /// Authorization policy instanceid (default).
    /// </summary>
    private Guid m_id = Guid.NewGuid();

  }
}
