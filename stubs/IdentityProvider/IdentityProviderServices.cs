// Stand-in for the identity provider's WCF services (V1/IdentityProvider.svc/...), as 009's facades
// ArtifactService, ArtifactClient, TokenService, IdentityFactory and IdentityAuthorityService bind to them:
// 009's contracts over BasicHttpBinaryBinding, answered from the in-memory IdentityStore.
// The ApplicationAuthorization header is checked in each operation when it comes (under Mono it does not:
// Mono's WCF leaves the contract attribute that adds it out on the client, and the dispatch inspector
// cannot run there, as MessageHeaders.UnderstoodHeaders is not implemented).
using System;
using System.Security;
using System.ServiceModel;
using PRIVITIA.Welfare.Common.Security;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.ServiceModel.Security;
using PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using Constants = PRIVITIA.Welfare.Common.ServiceModel.Constants;

namespace IdentityProvider
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class IdentityProviderServices : IArtifactService3, ITokenService, IIdentityFactory2, IIdentityAuthority
    {
        private readonly IdentityStore _store;

        public IdentityProviderServices(IdentityStore store)
        {
            _store = store;
        }

        /// <summary>Verifies the ApplicationAuthorization header against the contract's key, when the client sent one.</summary>
        private static void Authorize(Type contract)
        {
            var key = ((ApplicationAuthorizationAttribute)Attribute.GetCustomAttribute(contract, typeof(ApplicationAuthorizationAttribute))).AuthorizationKey;
            var headers = OperationContext.Current.IncomingMessageHeaders;
            var index = headers.FindHeader(Constants.ApplicationAuthorization, Constants.HeaderNamespaceV1);
            if (index == -1)
                return;
            var data = headers.GetHeader<ApplicationAuthorizationData>(index);
            try
            {
                new ApplicationAuthorizationProvider().AuthenticateKey(key, data.Digest, data.Nonce, data.Timestamp);
            }
            catch (SecurityException e)
            {
                throw new FaultException("Access to " + key + " is denied: " + e.Message);
            }
        }

        private static T Answer<T, TFault>(Type contract, Func<T> answer, Func<IdentityProviderException, TFault> fault)
            where TFault : PRIVITIA.Welfare.Common.ServiceModel.V2.FaultContract
        {
            Authorize(contract);
            try
            {
                return answer();
            }
            catch (IdentityProviderException e)
            {
                throw ErrorHandler.CreateSenderException(fault(e));
            }
        }

        private static ArtifactServiceFault ArtifactFault(IdentityProviderException e) => new ArtifactServiceFault(e.ErrorId, e.Message, string.Empty);
        private static IdentityFactoryFault FactoryFault(IdentityProviderException e) => new IdentityFactoryFault(e.ErrorId, e.Message);
        private static TokenServiceFault TokenFault(IdentityProviderException e) => new TokenServiceFault(e.ErrorId, e.Message);

        public CreateArtifactResponse CreateArtifact(CreateArtifactRequest request)
        {
            return Answer(typeof(IArtifactService), () => new CreateArtifactResponse { Artifact = _store.CreateArtifacts(request.IdentityKey, 1)[0] }, ArtifactFault);
        }

        public ResolveArtifactResponse ResolveArtifact(ResolveArtifactRequest request)
        {
            return Answer(typeof(IArtifactService), () => new ResolveArtifactResponse { Token = _store.ResolveArtifact(request.Artifact) }, ArtifactFault);
        }

        public CreateArtifactsResponse CreateArtifacts(CreateArtifactsRequest request)
        {
            return Answer(typeof(IArtifactService), () => new CreateArtifactsResponse { Artifacts = _store.CreateArtifacts(request.IdentityKey, request.Number) }, ArtifactFault);
        }

        public CreateArtifactsResponse CreateShortLivedArtifacts(CreateShortLivedArtifactsRequest request)
        {
            return Answer(typeof(IArtifactService),
                () => new CreateArtifactsResponse { Artifacts = _store.CreateArtifacts(request.IdentityKey, request.Number, request.TimespanMilliseconds) }, ArtifactFault);
        }

        public CreateAccessTokenResponse CreateAccessToken(CreateAccessTokenRequest request)
        {
            return Answer(typeof(ITokenService),
                () => new CreateAccessTokenResponse { AccessToken = _store.CreateToken(request.DomainId, request.ClientId, request.Lifetime, request.Properties, request.Scope, false) }, TokenFault);
        }

        public CreateRefreshTokenResponse CreateRefreshToken(CreateRefreshTokenRequest request)
        {
            return Answer(typeof(ITokenService),
                () => new CreateRefreshTokenResponse { RefreshToken = _store.CreateToken(request.DomainId, request.ClientId, request.Lifetime, request.Properties, request.Scope, true) }, TokenFault);
        }

        public VerifyAccessTokenResponse VerifyAccessToken(VerifyAccessTokenRequest request)
        {
            return Answer(typeof(ITokenService),
                () => new VerifyAccessTokenResponse { Token = _store.VerifyToken(request.AccessToken, request.DomainId, request.Scope, request.ClientId, false) }, TokenFault);
        }

        public VerifyRefreshTokenResponse VerifyRefreshToken(VerifyRefreshTokenRequest request)
        {
            return Answer(typeof(ITokenService),
                () => new VerifyRefreshTokenResponse { Token = _store.VerifyToken(request.RefreshToken, request.DomainId, request.Scope, request.ClientId, true) }, TokenFault);
        }

        public CreateIdentityResponse CreateIdentity(CreateIdentityRequest request)
        {
            return Answer(typeof(IIdentityFactory), () => new CreateIdentityResponse { Key = _store.CreateIdentity(request.DomainId, request.Properties, false) }, FactoryFault);
        }

        public CreatePrincipalResponse CreatePrincipal(CreatePrincipalRequest request)
        {
            return Answer(typeof(IIdentityFactory), () => new CreatePrincipalResponse { Key = _store.CreateIdentity(request.DomainId, request.Properties, true) }, FactoryFault);
        }

        public void RemoveIdentity(RemoveIdentityRequest request)
        {
            Answer(typeof(IIdentityFactory), () => { _store.RemoveIdentity(request.IdentityKey); return true; }, FactoryFault);
        }

        public ExistsIdentityResponse ExistsIdentity(ExistsIdentityRequest request)
        {
            return Answer(typeof(IIdentityFactory), () => new ExistsIdentityResponse { Exists = _store.ExistsIdentity(request.IdentityKey) }, FactoryFault);
        }

        public AuthenticationResponse Authenticate(AuthenticationMessage message)
        {
            return _store.Authenticate(message.Method, message.UserCredentials);
        }

        public ChangePasswordResponse ChangePassword(ChangePasswordMessage message)
        {
            return new ChangePasswordResponse { Status = _store.ChangePassword(message.UserProperties, message.OldPassword, message.NewPassword) };
        }
    }
}
