using PRIVITIA.Welfare.Common.Messaging.ServiceAgents;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.Messaging
{
    /// <summary>
    /// Uses MessageGatewayAgent to implement the interface IMessageClient
    /// </summary>
    public class MessageClient : MessageClientBase
    {
        /// <summary>
        /// Use with username and password
        /// </summary>
        public HttpClientCredentialType BindingClientCredentialType { get; set; }
        /// <summary>
        /// Use Transport for https
        /// </summary>
        public BasicHttpSecurityMode BindingBasicHttpSecurityMode { get; set; }

        public MessageClient(string source, ExecutionContext context, SubSystem subSystem = SubSystem.Welfare) : base(context, source, true, subSystem)
        {
            BindingClientCredentialType = HttpClientCredentialType.Basic;
            BindingBasicHttpSecurityMode = BasicHttpSecurityMode.Transport;
        }
    }
}
