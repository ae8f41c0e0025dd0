// Stand-in for the message store of the MessageGateway service (common_messagegateway_*/V4/MessageGateway.svc)
// that 005's MessageGatewayAgentV4 sends to: the accepted messages kept in memory, each under the id the service answers with.
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts.V3;

namespace MessageGateway
{
    public class StoredMessage
    {
        public string Id { get; set; }
        public string Domain { get; set; }
        public string Source { get; set; }
        /// <summary>The X-API-Domain HTTP header the message came with.</summary>
        public string ApiDomain { get; set; }
        public Message Message { get; set; }
    }

    public class MessageStore
    {
        private readonly object _lock = new object();
        private readonly List<StoredMessage> _messages = new List<StoredMessage>();

        /// <summary>Keeps the message and returns its new id.</summary>
        public string Add(string domain, string source, Message message, string apiDomain)
        {
            var stored = new StoredMessage { Id = Guid.NewGuid().ToString(), Domain = domain, Source = source, Message = message, ApiDomain = apiDomain };
            lock (_lock) _messages.Add(stored);
            return stored.Id;
        }

        /// <summary>The message kept under the id, or null.</summary>
        public StoredMessage Get(string id)
        {
            lock (_lock) return _messages.Find(m => m.Id == id);
        }

        public StoredMessage[] All()
        {
            lock (_lock) return _messages.ToArray();
        }
    }
}
