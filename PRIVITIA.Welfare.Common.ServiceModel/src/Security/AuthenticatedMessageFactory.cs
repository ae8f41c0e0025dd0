using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using PRIVITIA.Welfare.Common.DesignByContract;
using PRIVITIA.Welfare.Common.Security.Claims;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
  /// <summary>
  /// Message factory. Used to attach certain message artifacts to all service operation messages.
  /// </summary>
  public class AuthenticatedMessageFactory : IAuthenticatedMessageFactory
  {
    #region Class members

    /// <summary>
    /// Artifact pool.
    /// </summary>
    private readonly Stack<string> _artifacts = new Stack<string>();

    /// <summary>
    /// Executioncontext.
    /// </summary>
    protected readonly IExecutionContext _executionContext;

    #endregion Class members

    /// <summary>
    /// Constructor.
    /// </summary>
    public AuthenticatedMessageFactory(IExecutionContext executionContext)
    {
      _executionContext = executionContext;
    }

    #region Create message instance

    /// <summary>
    /// Method to get/create an IAuthenticatedMessageHost instance with its artifact data set.
    /// </summary>
    /// <returns>Instance of T with the artifact data set.</returns>
    public T CreateMessage<T>(string authorizationContext = null) where T : IAuthenticatedMessageHost, new()
    {
      //Get the identitykey from the "Common.Welfare.IdentityKey" property.
      var identityKey = _executionContext.Properties.Get("Common.Welfare.IdentityKey");

      var clientIpAddr = _executionContext.Properties.Get("UserHostAddress");

      if (string.IsNullOrEmpty(clientIpAddr)) clientIpAddr = _executionContext.Properties.Get("ClientIpAddr");

      // Legacy WOW will still send the context in the ClaimsPrincipal, so if no explicit context
      // has been set and the principal contains it, then set it. 
      if (string.IsNullOrWhiteSpace(authorizationContext))
      {
        authorizationContext = _executionContext.CurrentPrincipal.HasClaim(c =>
          c.Type == "http://schemas.zaltaria.net/2013/03/identity/claims/authorizationContext")
          ? _executionContext.CurrentPrincipal.GetClaims()
            .Single(c => c.Type == "http://schemas.zaltaria.net/2013/03/identity/claims/authorizationContext").Value
          : _executionContext.Properties.Get("PRIVITIA.Welfare.Common.ServiceModel.Security/AuthorizationContext");
      }

      //If no identityKey was found in the properties, use the one in the current principal.
      if (string.IsNullOrWhiteSpace(identityKey))
      {
        if (_executionContext.CurrentPrincipal.HasClaim(c =>
          c.Type == "http://schemas.zaltaria.net/2013/03/identity/claims/identitykey"))
        {
          identityKey = _executionContext.CurrentPrincipal.GetClaims()
            .First(c => c.Type == "http://schemas.zaltaria.net/2013/03/identity/claims/identitykey")
            .Value;
        }
      }

      //If the identitykey still is emtpy (<c> string.IsNullOrEmpty(identityKey) == true</c>), throw an exception.
      if (string.IsNullOrEmpty(identityKey))
      {
        throw new System.ApplicationException("AuthenticatedMessageFactory: missing identity key");
      }

      //Create a new instance.
      var message = new T();
      //Set the _artifact, _identityKey, _authorizationContext and _clientIpAddr fields.
      message.ArtifactData = CreateArtifactData(identityKey);
      message.AuthorizationContext = authorizationContext;
      message.ClientIpAddr = clientIpAddr;
      //Return the modified object.
      return message;
    }

    #endregion

    #region Primitive operations

    /// <summary>
    /// Get an artifact - either from the existing pool, 
    /// or get a new batch from the CommonPortal.
    /// </summary>
    private ArtifactData CreateArtifactData(string identityKey)
    {
      var artifact = string.Empty;

      lock (_artifacts)
      {
        if (_artifacts.Count < 1)
        {
          var artifacts = CreateArtifacts(identityKey, 10);

          //No artifacts in the pool and no artifacts from the CommonPortal: the artifact stays empty.
          if (artifacts.Length != 0)
          {
            //Get one artifact.
            artifact = artifacts[0];

            //Add the rest to the pool.
            for (var index = 1; index < artifacts.Length; index++)
              _artifacts.Push(artifacts[index]);
          }
        }
        else
          //Get one of the artifacts in the pool.
          artifact = _artifacts.Pop();
      }

      var activeRoleId = "";

      var externalClaimsPrincipal = _executionContext.CurrentPrincipal as ClaimsPrincipal;
      if (externalClaimsPrincipal != null)
      {
        var roleClaim = externalClaimsPrincipal.Claims.FirstOrDefault(c => c.Type == "role");
        if (roleClaim != null)
          activeRoleId = roleClaim.Value;
      }

      return new ArtifactData {Artifact = artifact, UICulture = _executionContext.CurrentUICulture.ToString(), ActiveRoleId = activeRoleId};
    }

    /// <summary>
    /// Open client to get a new batch of artifacts from the CommonPortal.
    /// </summary>
    protected virtual string[] CreateArtifacts(string identityKey, int requestedCount)
    {
      return ArtifactClient.CreateArtifacts(identityKey, requestedCount);
    } 
    #endregion
  }
}
