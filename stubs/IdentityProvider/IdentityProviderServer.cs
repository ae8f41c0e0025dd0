// Stand-in for the identity provider (a sign-in service, not part of this project): a ServiceHost on
// http://127.0.0.1:<port>/V1/IdentityProvider.svc with the WCF endpoints 009's facades build from the
// address they read (Public.Address.<mak>), and the REST routes on the same port.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.ServiceModel.Security;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;

namespace IdentityProvider
{
    public class IdentityProviderServer : IDisposable
    {
        public const string ServicePath = "V1/IdentityProvider.svc";

        private readonly ServiceHost _host;
        private readonly IdentityProviderRest _rest;

        public IdentityStore Store { get; }

        /// <summary>The address to configure as Public.Address.&lt;mak&gt; (no trailing slash).</summary>
        public string Url { get; }

        /// <param name="hmacKey">
        /// The system's Common.Services.IdentityProvider.Hmac.Key (Base64): the replies of the token service
        /// and the identity factory are signed with it, as those clients verify them; null when the
        /// clients run with the feature DoNotUseHMAC.
        /// </param>
        public IdentityProviderServer(int port, IdentityStore store, string hmacKey = null)
        {
            Store = store;
            Url = "http://127.0.0.1:" + port + "/" + ServicePath;
            _host = new ServiceHost(new IdentityProviderServices(store));
            // ArtifactService and ArtifactClient: mak://<mak>/ArtifactService2
            AddEndpoint(typeof(IArtifactService3), "ArtifactService2", null);
            // TokenService: <address>/TokenService, then /TokenService for the contract
            AddEndpoint(typeof(ITokenService), "TokenService/TokenService", hmacKey);
            // 016's LoginHelper gives it mak://<mak>/IdentityFactory as its address; registered before the shorter
            // address, as Mono hands a request to the first endpoint whose address is a prefix of it
            AddEndpoint(typeof(IIdentityFactory), "IdentityFactory/IdentityFactory", hmacKey);
            // IdentityFactory: <address>/IdentityFactory and, for ExistsIdentity, /IdentityFactory2
            AddEndpoint(typeof(IIdentityFactory), "IdentityFactory", hmacKey);
            AddEndpoint(typeof(IIdentityFactory2), "IdentityFactory2", hmacKey);
            // IdentityAuthorityService: <address>/IdentityAuthority
            AddEndpoint(typeof(IIdentityAuthority), "IdentityAuthority", null);
            _host.Open();
            _rest = new IdentityProviderRest("http://127.0.0.1:" + port + "/", store);
        }

        private void AddEndpoint(Type contract, string path, string hmacKey)
        {
            var binding = new BasicHttpBinaryBinding();
            binding.Elements.Find<HttpTransportBindingElement>().HostNameComparisonMode = HostNameComparisonMode.Exact;
            // absolute: Mono gives the binding (a CustomBinding filled after construction) no scheme to match a base address
            var endpoint = _host.AddServiceEndpoint(contract, binding, Url + "/" + path);
            if (hmacKey != null)
                endpoint.Behaviors.Add(new HmacVerificationEndpointBehavior(new ReplySigning(Convert.FromBase64String(hmacKey))));
        }

        public void Dispose()
        {
            _rest.Dispose();
            _host.Close();
        }

        /// <summary>
        /// 009's HMAC behaviour with the shared key, checking no request (as on a system with the feature
        /// DoNotUseHMAC) but signing each reply, so that the clients' check of the reply passes.
        /// </summary>
        private class ReplySigning : IHmacVerificationHelper
        {
            private readonly byte[] _key;

            public ReplySigning(byte[] key)
            {
                _key = key;
            }

            public void ReportError(string logMessage, Exception ex = null)
            {
                Console.Error.WriteLine(logMessage);
            }

            public void ReportDebug(string logMessage)
            {
            }

            public bool HasDoNotUseHmacFeatureOnSystem() => true;

            public byte[] GetCertificateKey() => _key;
        }
    }
}
