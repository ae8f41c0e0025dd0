// Stand-in for the MessageGateway WCF service (V4/MessageGateway.svc): a ServiceHost with BasicHttpBinding,
// as 005's agents bind for http addresses, serving 006's V4 IMessageGateway on http://127.0.0.1:<port>/V4/MessageGateway.svc.
using System;
using System.ServiceModel;
using HttpRequestMessageProperty = System.ServiceModel.Channels.HttpRequestMessageProperty;
using PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.FaultContracts;
using PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts.V3;
using PRIVITIA.Welfare.Common.Messaging.Contracts.ServiceContracts.V4;

namespace MessageGateway
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class MessageGatewayService : IMessageGateway
    {
        private readonly MessageStore _store;

        public MessageGatewayService(MessageStore store)
        {
            _store = store;
        }

        /// <summary>Keeps the message and answers with its id; a message without type or recipients is refused.</summary>
        public string SendMessage(string domain, string source, Message message)
        {
            if (message == null || string.IsNullOrEmpty(message.Type) || message.Recipients == null || message.Recipients.Length == 0)
                throw new FaultException<MessageServiceFault>(new MessageServiceFault(1, "Message needs a type and recipients"), "Invalid message");
            var http = OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name] as HttpRequestMessageProperty;
            return _store.Add(domain, source, message, http?.Headers["X-API-Domain"]);
        }
    }

    public class MessageGatewayServer : IDisposable
    {
        public const string ServicePath = "V4/MessageGateway.svc";

        private readonly ServiceHost _host;

        public MessageStore Store { get; } = new MessageStore();

        /// <summary>The address to configure as Public.Address.common_messagegateway_welfare (no trailing slash).</summary>
        public string Url { get; }

        public MessageGatewayServer(int port)
        {
            Url = "http://127.0.0.1:" + port;
            _host = new ServiceHost(new MessageGatewayService(Store), new Uri(Url + "/" + ServicePath));
            _host.AddServiceEndpoint(typeof(IMessageGateway), new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact }, "");
            _host.Open();
        }

        public void Dispose()
        {
            _host.Close();
        }
    }
}
