/*
 * Adds a fixed set of HTTP headers to each outgoing request on a WCF client endpoint. The behavior
 * is built with a header dictionary. When the client runtime is applied, it registers a nested
 * message inspector that holds the same dictionary. Before each send, that inspector writes every
 * entry into the request's HTTP request property.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.Messaging
{
    class CustomHttpHeaderBehavior : IEndpointBehavior
    {
        private IDictionary<string, string> _headers;

        public CustomHttpHeaderBehavior(IDictionary<string, string> headers)
        {
            // A null or empty dictionary is rejected at construction, so the inspector always has
            // at least one header to write.
            if (headers == null || headers.Count == 0)
                throw new ArgumentException("headers");

            _headers = headers;
        }
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        /// <summary>
        /// This is the only hook with an effect. The other three are empty, so attaching this
        /// behavior to a service-side endpoint changes nothing.
        /// </summary>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        { clientRuntime.MessageInspectors.Add(new ClientMessageInspector(_headers)); }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }

        private class ClientMessageInspector : IClientMessageInspector
        {
            private IDictionary<string, string> _headers;
            public ClientMessageInspector(IDictionary<string, string> headers)
            { _headers = headers; }

            public void AfterReceiveReply(ref
              System.ServiceModel.Channels.Message reply, object correlationState)
            { }

            /// <summary>
            /// Reuses the HTTP request property already on the message when one is there, so
            /// headers set elsewhere are kept. Otherwise it attaches a new, empty property under
            /// the same name.
            /// </summary>
            public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request,
                                            IClientChannel channel)
            {
                HttpRequestMessageProperty httpRequestMessage;
                if (request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
                {
                    httpRequestMessage = request.Properties[HttpRequestMessageProperty.Name] as
                                            HttpRequestMessageProperty;
                    if (httpRequestMessage == null)
                    {
                        httpRequestMessage = new HttpRequestMessageProperty();
                        request.Properties.Add(HttpRequestMessageProperty.Name,
                                               httpRequestMessage);
                    }
                }
                else
                {
                    httpRequestMessage = new HttpRequestMessageProperty();
                    request.Properties.Add(HttpRequestMessageProperty.Name,
                                           httpRequestMessage);
                }
                // Headers are added on every call, including a retried send of the same message
                // object.
                _headers.ForEach(header => httpRequestMessage.Headers.Add(header.Key, header.Value));

                // No correlation state is needed, because AfterReceiveReply ignores the reply.
                return null;
            }
        }
    }
}
