/*
 * Makes the header members of message contracts travel as XmlSerializer XML on client operations,
 * but only when the Mono runtime is present. Apply adds this behavior to every operation of an
 * endpoint's contract, and ApplyClientBehavior then wraps each request-reply operation's client
 * formatter. On a request, the inner formatter builds the message first, then WriteHeaders drops
 * the headers it wrote and adds Header instances that serialize the contract's member values. On a
 * reply, the inner formatter builds the contract object, then ReadHeaders overwrites its header
 * members from the message. Serializers are shared across all operations and threads through one
 * static cache.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent
{
    /// <summary>
    /// Mono's WCF writes the [MessageHeader]s of [XmlSerializerFormat] message contracts with the
    /// DataContractSerializer and never reads them back (syncResponseHeaderInfo stays null).
    /// Under Mono this puts the headers on and off the wire with the XmlSerializer, as .NET does.
    /// </summary>
    public class XmlSerializerHeaders : IOperationBehavior
    {
        /// <summary>
        /// Evaluated once per process, by checking whether the type Mono.Runtime can be loaded.
        /// </summary>
        public static readonly bool IsNeeded = Type.GetType("Mono.Runtime") != null;

        public static void Apply(ServiceEndpoint endpoint)
        {
            // On any other runtime Apply adds nothing, so the stock formatters stay in place.
            if (!IsNeeded)
                return;
            foreach (var operation in endpoint.Contract.Operations)
                operation.Behaviors.Add(new XmlSerializerHeaders());
        }

        public static object GetValue(MessagePartDescription part, object message)
        {
            // The member is taken to be a field or else a property; any other MemberInfo fails the
            // cast with InvalidCastException.
            var field = part.MemberInfo as FieldInfo;
            return field != null ? field.GetValue(message) : ((PropertyInfo)part.MemberInfo).GetValue(message, null);
        }

        public static void SetValue(MessagePartDescription part, object message, object value)
        {
            var field = part.MemberInfo as FieldInfo;
            if (field != null)
                field.SetValue(message, value);
            else
                ((PropertyInfo)part.MemberInfo).SetValue(message, value, null);
        }

        /// <summary>Replaces the message's headers described by <paramref name="description"/> with XmlSerializer ones.</summary>
        public static void WriteHeaders(MessageDescription description, object messageContract, Message message)
        {
            if (messageContract == null)
                return;
            foreach (MessageHeaderDescription header in description.Headers)
            {
                int index;
                // Removes every copy of the header, not just the first; each removal shifts the
                // indices, so the search restarts after each one.
                while ((index = message.Headers.FindHeader(header.Name, header.Namespace)) >= 0)
                    message.Headers.RemoveAt(index);
                var value = GetValue(header, messageContract);
                // A null member means the header is left off the message rather than written
                // empty.
                if (value != null)
                    message.Headers.Add(new Header(header, value));
            }
        }

        /// <summary>Fills the header members of <paramref name="messageContract"/> from the message.</summary>
        public static void ReadHeaders(MessageDescription description, Message message, object messageContract)
        {
            if (messageContract == null)
                return;
            foreach (MessageHeaderDescription header in description.Headers)
            {
                // Only the first header with this name and namespace is read; if none is found,
                // the member keeps the value the inner formatter gave it.
                var index = message.Headers.FindHeader(header.Name, header.Namespace);
                if (index < 0)
                    continue;
                // The reader starts on the header element itself, which matches the root name and
                // namespace the cached serializer was built with.
                using (var reader = message.Headers.GetReaderAtHeader(index))
                    SetValue(header, messageContract, CreateSerializer(header).Deserialize(reader));
            }
        }

        // A serializer built with an XmlRootAttribute is a new generated assembly each time: one per header shape.
        private static readonly ConcurrentDictionary<Tuple<Type, string, string>, XmlSerializer> Serializers =
            new ConcurrentDictionary<Tuple<Type, string, string>, XmlSerializer>();

        private static XmlSerializer CreateSerializer(MessageHeaderDescription header)
        {
            // The key is type, name and namespace, so one type used for two differently named
            // headers gets two serializers, and repeated calls reuse them.
            return Serializers.GetOrAdd(Tuple.Create(header.Type, header.Name, header.Namespace),
                key => new XmlSerializer(key.Item1, new XmlRootAttribute(key.Item2) { Namespace = key.Item3 }));
        }

        private class Header : MessageHeader
        {
            private readonly MessageHeaderDescription _description;
            private readonly object _value;

            public Header(MessageHeaderDescription description, object value)
            {
                _description = description;
                _value = value;
            }

            public override string Name => _description.Name;

            public override string Namespace => _description.Namespace;

            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                // The serializer's output goes into a DOM, so its root element can be split off
                // from the content beneath it.
                var document = new XmlDocument();
                using (var documentWriter = document.CreateNavigator().AppendChild())
                    CreateSerializer(_description).Serialize(documentWriter, _value);
                // The header element is already open when this runs, so only the children of the
                // serialized root are copied, to avoid nesting a second element with the same
                // name.
                foreach (XmlNode node in document.DocumentElement.ChildNodes)
                    node.WriteTo(writer);
            }
        }

        private class ClientFormatter : IClientMessageFormatter
        {
            private readonly IClientMessageFormatter _inner;
            private readonly OperationDescription _operation;

            public ClientFormatter(IClientMessageFormatter inner, OperationDescription operation)
            {
                _inner = inner;
                _operation = operation;
            }

            public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
            {
                var message = _inner.SerializeRequest(messageVersion, parameters);
                // Only a single parameter is treated as the message contract; with any other count
                // null is passed and WriteHeaders changes nothing.
                WriteHeaders(_operation.Messages[0], parameters.Length == 1 ? parameters[0] : null, message);
                return message;
            }

            public object DeserializeReply(Message message, object[] parameters)
            {
                var result = _inner.DeserializeReply(message, parameters);
                // The reply is read through Messages[1], and the object the inner formatter
                // returned is the one whose header members get filled.
                ReadHeaders(_operation.Messages[1], message, result);
                return result;
            }
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
            // Only operations with both a request and a reply description are wrapped; other
            // operations keep the formatter unchanged.
            if (operationDescription.Messages.Count == 2 && clientOperation.Formatter != null)
                clientOperation.Formatter = new ClientFormatter(clientOperation.Formatter, operationDescription);
        }

        /// <summary>
        /// The service side, binding parameters and validation are left as WCF has them, since only
        /// the client formatter is replaced.
        /// </summary>
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(OperationDescription operationDescription)
        {
        }
    }
}
