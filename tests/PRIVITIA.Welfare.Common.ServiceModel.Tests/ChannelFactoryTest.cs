/*
 * Runs two in-process WCF hosts of EchoService on loopback ports over BasicHttpBinaryBinding, and
 * calls them through ChannelFactory<BasicHttpBinaryBinding> clients built by CreateFactory. The
 * plain host relies only on the header check inside EchoService.Echo. The other host also carries
 * an HmacVerificationEndpointBehavior keyed with "key A", so a client must sign with the same key
 * bytes. Each client factory gets ContractAttributes after any extra behavior, so the contract's
 * IContractBehavior attributes reach the client runtime. Both hosts are opened once in
 * StartService, shared by every test and aborted in StopService.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using PRIVITIA.Welfare.Common.Security;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.Common.ServiceModel.Tests
{
    /// <summary>
    /// The authorization key here equals the one EchoService.Echo authenticates against, so calls
    /// made through this contract pass the check.
    /// </summary>
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.Tests", Name = "Echo"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.Tests.Echo")]
    public interface IEcho
    {
        [OperationContract]
        string Echo(string text);
    }

    /// <summary>The same contract on the wire, authorized under another key.</summary>
    [ServiceContract(Namespace = "urn:PRIVITIA.Welfare.Common.ServiceModel.Tests", Name = "Echo"),
     ApplicationAuthorization(AuthorizationKey = "PRIVITIA.Welfare.Common.Tests.Other")]
    public interface IEchoOtherKey
    {
        [OperationContract]
        string Echo(string text);
    }

    /// <summary>
    /// Checks the ApplicationAuthorization header in the operation, as the dispatch side of
    /// ApplicationAuthorizationAttribute does: Mono 6.8 cannot run that inspector, since
    /// MessageHeaders.UnderstoodHeaders throws NotImplementedException there.
    /// </summary>
    public class EchoService : IEcho
    {
        public string Echo(string text)
        {
            // The header is looked up by the name and V1 namespace in Constants; a message without
            // it fails at this call, and the client gets a fault.
            var data = OperationContext.Current.IncomingMessageHeaders.GetHeader<ApplicationAuthorizationData>(
                Constants.ApplicationAuthorization, Constants.HeaderNamespaceV1);
            // The key name is fixed here, so a header made for IEchoOtherKey's key does not match.
            // AuthenticateKey is expected to throw on a mismatch, and that reaches the client as
            // the FaultException the refusal tests assert.
            new ApplicationAuthorizationProvider().AuthenticateKey("PRIVITIA.Welfare.Common.Tests.Echo", data.Digest, data.Nonce, data.Timestamp);
            // The prefix lets a test tell a reply that passed the check from a plain echo, e.g.
            // "hello" comes back as "authorized hello".
            return "authorized " + text;
        }
    }

    [TestClass]
    public class ChannelFactoryTest
    {
        /// <summary>
        /// Static so that ClassInitialize and ClassCleanup share them with every test: _host serves
        /// header-checked calls at _address, and _hmacHost additionally verifies HMACs at
        /// _hmacAddress.
        /// </summary>
        private static ServiceHost _host;
        private static string _address;
        private static ServiceHost _hmacHost;
        private static string _hmacAddress;

        [ClassInitialize]
        public static void StartService(TestContext context)
        {
            // Each host gets its own port from FreePort, so the two listeners do not collide.
            _address = "http://127.0.0.1:" + FreePort() + "/Echo";
            _host = new ServiceHost(typeof(EchoService));
            _host.AddServiceEndpoint(typeof(IEcho), new BasicHttpBinaryBinding(), _address);
            _hmacAddress = "http://127.0.0.1:" + FreePort() + "/Echo";
            _hmacHost = new ServiceHost(typeof(EchoService));
            // The behavior is added to the endpoint that AddServiceEndpoint returns, so only this
            // host verifies signatures, using the UTF-8 bytes of "key A".
            _hmacHost.AddServiceEndpoint(typeof(IEcho), new BasicHttpBinaryBinding(), _hmacAddress)
                .Behaviors.Add(new HmacVerificationEndpointBehavior(new KeyHelper("key A")));
            _hmacHost.Open();
            _host.Open();
        }

        [ClassCleanup]
        public static void StopService()
        {
            // Abort tears both hosts down at once, without a graceful close.
            _host.Abort();
            _hmacHost.Abort();
        }

        [TestMethod]
        public void BinaryBindingServiceAnswersChannelFactoryWithAuthorizationHeader()
        {
            var channel = CreateFactory().CreateChannel<IEcho>(_address, null);
            Assert.AreEqual("authorized hello", channel.Echo("hello"));
            ((ICommunicationObject)channel).Close();
        }

        [TestMethod]
        public void AuthorizationHeaderOfAnotherKeyIsRefused()
        {
            // IEchoOtherKey has the same wire name and namespace as IEcho, so the call still
            // reaches EchoService; its header belongs to the other key, and the service refuses
            // it.
            var channel = CreateFactory().CreateChannel<IEchoOtherKey>(_address, null);
            // Abort ends the channel whatever state the failed call left it in.
            Assert.ThrowsExactly<FaultException>(() => channel.Echo("hello"));
            ((ICommunicationObject)channel).Abort();
        }

        [TestMethod]
        public void HmacOfTheSharedKeyIsVerifiedAndOfAnotherKeyRefused()
        {
            // The client's "key A" matches the host's, so the signed call passes the HMAC check
            // and then the header check.
            var channel = CreateFactory(new HmacVerificationEndpointBehavior(new KeyHelper("key A"))).CreateChannel<IEcho>(_hmacAddress, null);
            Assert.AreEqual("authorized hmac", channel.Echo("hmac"));
            ((ICommunicationObject)channel).Close();

            // A signature made with "key B" cannot be verified with the host's "key A".
            channel = CreateFactory(new HmacVerificationEndpointBehavior(new KeyHelper("key B"))).CreateChannel<IEcho>(_hmacAddress, null);
            Assert.ThrowsExactly<FaultException>(() => channel.Echo("hmac"));
            ((ICommunicationObject)channel).Abort();

            // With no HMAC behavior the call is unsigned and is refused too, so signing cannot be
            // skipped on this endpoint.
            channel = CreateFactory().CreateChannel<IEcho>(_hmacAddress, null);
            Assert.ThrowsExactly<FaultException>(() => channel.Echo("no hmac"));
            ((ICommunicationObject)channel).Abort();
        }

        /// <summary>
        /// Builds a new factory on every call. The optional behavior is added ahead of
        /// ContractAttributes in EndpointBehaviors.
        /// </summary>
        private static ChannelFactory<BasicHttpBinaryBinding> CreateFactory(IEndpointBehavior behavior = null)
        {
            var factory = new ChannelFactory<BasicHttpBinaryBinding>();
            if (behavior != null)
            {
                factory.EndpointBehaviors.Add(behavior);
            }
            factory.EndpointBehaviors.Add(new ContractAttributes());
            return factory;
        }

        /// <summary>
        /// Mono 6.8 leaves the IContractBehavior attributes of a contract interface (here
        /// ApplicationAuthorization) out of its ContractDescription; this applies them to the
        /// client as .NET does.
        /// </summary>
        private class ContractAttributes : IEndpointBehavior
        {
            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
            public void Validate(ServiceEndpoint endpoint) { }

            /// <summary>
            /// Calls ApplyClientBehavior on each contract attribute that the description lacks, so
            /// an attribute the runtime already registered is not applied a second time.
            /// </summary>
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
                foreach (IContractBehavior behavior in Missing(endpoint))
                    behavior.ApplyClientBehavior(endpoint.Contract, endpoint, clientRuntime);
            }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

            /// <summary>
            /// Reads the IContractBehavior attributes declared on the contract interface. It yields
            /// only those whose type is not already a key in Contract.Behaviors; for IEcho, that is
            /// the ApplicationAuthorization attribute whenever the description left it out.
            /// </summary>
            private static System.Collections.Generic.IEnumerable<IContractBehavior> Missing(ServiceEndpoint endpoint)
            {
                foreach (IContractBehavior behavior in endpoint.Contract.ContractType.GetCustomAttributes(typeof(IContractBehavior), true))
                    if (!endpoint.Contract.Behaviors.Contains(behavior.GetType()))
                        yield return behavior;
            }
        }

        /// <summary>
        /// Supplies the HMAC key as the UTF-8 bytes of its string, so two helpers made from the
        /// same text produce the same key. Its reporting methods do nothing, and its no-HMAC
        /// feature always answers false, which keeps verification on.
        /// </summary>
        private class KeyHelper : IHmacVerificationHelper
        {
            private readonly string _key;
            public KeyHelper(string key) { _key = key; }
            public void ReportError(string logMessage, Exception ex = null) { }
            public void ReportDebug(string logMessage) { }
            public bool HasDoNotUseHmacFeatureOnSystem() { return false; }
            public byte[] GetCertificateKey() { return System.Text.Encoding.UTF8.GetBytes(_key); }
        }

        /// <summary>
        /// Binding to port 0 makes the OS assign a free port. The port is read from LocalEndpoint
        /// and the listener is stopped, which leaves the port for a host to bind.
        /// </summary>
        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
