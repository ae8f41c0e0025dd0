/*
 * Obtains an artifact string for the identity of the current execution context. It looks up the
 * identity key in the context and asks the artifact service for that context's domain to create an
 * artifact from it. When no identity key is found, it returns an empty string and makes no service
 * call.
 */
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Interfaces;
using PRIVITIA.Welfare.Common.ServiceModel;
using System;
using WE.Api.Common.Extensions;

namespace WE.Api.Client.Providers.Artifact
{
    public class ArtifactProvider : IArtifactProvider
    {
        #region Private Fields

        private readonly IProvider<IExecutionContext> _contextProvider;
        private readonly IProvider<IArtifactServiceClient, IConfigurationDomain> _artifactServiceProvider;

        #endregion

        #region Constructors

        public ArtifactProvider()
            : this(new ExecutionContextProvider(),
                   new ArtifactServiceProvider())
        { }

        public ArtifactProvider(IProvider<IExecutionContext> contextProvider, IProvider<IArtifactServiceClient, IConfigurationDomain> artifactServiceProvider)
        {
            _contextProvider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
            _artifactServiceProvider = artifactServiceProvider ?? throw new ArgumentNullException(nameof(artifactServiceProvider));
        }

        #endregion

        #region IArtifactProvider Implementation

        public string Get()
        {
            var ctx = _contextProvider.Get();
            // The lookup uses the TryGetValue extension with two candidate key names, a claim URI
            // and the Common.Welfare.IdentityKey property.
            return ctx.TryGetValue(
                "http://schemas.zaltaria.net/2013/03/identity/claims/identitykey",
                "Common.Welfare.IdentityKey",
                out string identityKey) ?
                    _artifactServiceProvider.Get(ctx.CurrentDomain).CreateArtifact(identityKey) :
                    string.Empty;
        }

        #endregion
    }
}
