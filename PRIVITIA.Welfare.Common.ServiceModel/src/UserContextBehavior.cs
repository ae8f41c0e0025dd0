/*
 * Client side of the UserContext header: every request sent through the endpoint carries the
 * caller's domain, UI culture and session in a V1 UserContext header (read on the server by
 * UserContextInspector). Under AuthenticationScheme.IdentityProvider the caller is represented by
 * a fresh artifact of its identity key, under TrustedTransport by its identity name and actor.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using PRIVITIA.Welfare.Common.ServiceModel.V1;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class UserContextBehavior : IEndpointBehavior, IClientMessageInspector
    {
        /// <summary>
        /// The context is captured at construction, so every request through this endpoint
        /// describes that context rather than whatever context is current when the request is sent.
        /// </summary>
        private readonly IExecutionContext _context;
        private readonly AuthenticationScheme _authenticationScheme;

        public UserContextBehavior(IExecutionContext context, AuthenticationScheme authenticationScheme)
        {
            _context = context;
            _authenticationScheme = authenticationScheme;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // CurrentDomain and CurrentUICulture are dereferenced without checks, so the context
            // must supply both. Missing session or person properties become null fields.
            var data = new UserContextData
            {
                DomainId = _context.CurrentDomain.DomainId,
                UICulture = _context.CurrentUICulture.Name,
                ApplicationSessionId = Property("ApplicationSessionId"),
                PersonId = Property("PersonId")
            };
            if (_authenticationScheme == AuthenticationScheme.IdentityProvider)
            {
                // A new artifact is created for every request. A missing identity key property
                // passes null to CreateArtifact.
                data.Artifact = new ArtifactService(_context).CreateArtifact(Property("Common.Welfare.IdentityKey"));
            }
            else if (_authenticationScheme == AuthenticationScheme.TrustedTransport && _context.CurrentPrincipal != null)
            {
                data.TrustedIdentity = _context.CurrentPrincipal.Identity.Name;
                data.TrustedActor = Property("Actor");
            }
            request.Headers.Add(MessageHeader.CreateHeader(Constants.UserContext, Constants.HeaderNamespaceV1, data));
            // The security role goes in its own V1 header, added only when the property is
            // non-empty.
            string role = Property(Constants.CiceronSecurityRole);
            if (!string.IsNullOrEmpty(role))
            {
                request.Headers.Add(MessageHeader.CreateHeader(Constants.CiceronSecurityRole, Constants.HeaderNamespaceV1, role));
            }
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        private string Property(string name)
        {
            string value;
            // Null Properties make every lookup return null instead of throwing.
            return _context.Properties != null && _context.Properties.TryGetValue(name, out value) ? value : null;
        }
    }
}
