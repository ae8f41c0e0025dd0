// Part of the stand-in for the proprietary IMS integration host: the service side of 023's XmlSerializerHeaders
// (Mono's WCF neither reads nor writes [XmlSerializerFormat] message headers with the XmlSerializer).
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent;

namespace ImsHost
{
    public class XmlSerializerHeadersDispatch : IOperationBehavior, IDispatchMessageFormatter
    {
        private OperationDescription _operation;
        private IDispatchMessageFormatter _inner;

        public static void Apply(ServiceEndpoint endpoint)
        {
            if (!XmlSerializerHeaders.IsNeeded)
                return;
            foreach (var operation in endpoint.Contract.Operations)
                operation.Behaviors.Add(new XmlSerializerHeadersDispatch());
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            _inner.DeserializeRequest(message, parameters);
            XmlSerializerHeaders.ReadHeaders(_operation.Messages[0], message, parameters[0]);
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            var message = _inner.SerializeReply(messageVersion, parameters, result);
            XmlSerializerHeaders.WriteHeaders(_operation.Messages[1], result, message);
            return message;
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            _operation = operationDescription;
            _inner = dispatchOperation.Formatter;
            dispatchOperation.Formatter = this;
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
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
