/*
 * Client behaviour for services that want a WS-Security header (Suomi.fi): each request gets a
 * wsse:Security header with a wsu:Timestamp (five minutes valid) and, when a certificate is
 * given, the certificate as an X.509 wsse:BinarySecurityToken.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    /// <summary>
    /// Only the client side is used: ApplyDispatchBehavior does nothing and AfterReceiveReply
    /// ignores replies.
    /// </summary>
    public class SecurityHeaderBehaviour : IEndpointBehavior, IClientMessageInspector
    {
        private const string WsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WsuNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        /// <summary>
        /// May be null, in which case the header carries only the timestamp.
        /// </summary>
        private readonly X509Certificate2 _certificate;

        public SecurityHeaderBehaviour(X509Certificate2 certificate)
        {
            _certificate = certificate;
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
            // A new header is built per request with the current UTC time, so every request
            // carries a fresh timestamp.
            request.Headers.Add(new SecurityHeader(_certificate, DateTime.UtcNow));
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        private class SecurityHeader : MessageHeader
        {
            private readonly X509Certificate2 _certificate;
            private readonly DateTime _created;

            public SecurityHeader(X509Certificate2 certificate, DateTime created)
            {
                _certificate = certificate;
                _created = created;
            }

            public override string Name { get { return "Security"; } }
            public override string Namespace { get { return WsseNamespace; } }
            /// <summary>
            /// With MustUnderstand set, the receiving SOAP stack must process the Security header
            /// or reject the message.
            /// </summary>
            public override bool MustUnderstand { get { return true; } }

            /// <summary>
            /// Writing the start element here, instead of relying on the default, puts the element
            /// under the wsse prefix. WriteHeaderAttributes then adds attributes such as
            /// mustUnderstand.
            /// </summary>
            protected override void OnWriteStartHeader(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                writer.WriteStartElement("wsse", Name, Namespace);
                WriteHeaderAttributes(writer, messageVersion);
            }

            protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
            {
                writer.WriteStartElement("wsu", "Timestamp", WsuNamespace);
                // The format puts a literal Z after the time without converting it, so it is
                // correct only because _created is UTC. Seconds are kept and fractions dropped: a
                // request created at 12:00:07.9 gets Created 12:00:07Z.
                writer.WriteElementString("wsu", "Created", WsuNamespace, XmlConvert.ToString(_created, "yyyy-MM-ddTHH:mm:ssZ"));
                // Expires is Created plus five minutes, for example 12:00:07Z gives 12:05:07Z.
                writer.WriteElementString("wsu", "Expires", WsuNamespace, XmlConvert.ToString(_created.AddMinutes(5), "yyyy-MM-ddTHH:mm:ssZ"));
                writer.WriteEndElement();
                if (_certificate != null)
                {
                    writer.WriteStartElement("wsse", "BinarySecurityToken", WsseNamespace);
                    writer.WriteAttributeString("ValueType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3");
                    writer.WriteAttributeString("EncodingType", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary");
                    // RawData is the certificate's DER encoding. Only the public certificate is
                    // written; no signature is added.
                    writer.WriteString(Convert.ToBase64String(_certificate.RawData));
                    writer.WriteEndElement();
                }
            }
        }
    }
}
