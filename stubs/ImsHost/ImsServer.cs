// Stand-in for the proprietary IMS integration host (PRIVITIA.Welfare.CustomSolutions.Integration.IISHost):
// a WCF ServiceHost (and the REST ecom reads) on http://127.0.0.1:<port>/ with the paths 023's ServiceAgent builds from its imsUrl.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace ImsHost
{
    public class ImsServer : IDisposable
    {
        public const string ServicePath = "PRIVITIA.Welfare.CustomSolutions.Integration.IISHost/V1/IMSBasicService.svc/";

        private readonly ServiceHost _host;
        private readonly EcomRest _rest;

        public ImsStore Store { get; } = new ImsStore();

        /// <summary>The imsUrl to give ServiceAgent.</summary>
        public string Url { get; }

        public ImsServer(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            _host = new ServiceHost(new ImsServices(Store), new Uri(Url + ServicePath));
            // one endpoint under .../PersonManagementServiceSync, .../GroupManagementServiceSync,
            // .../MembershipManagementServiceSync and .../ExtensionServiceSync, on 127.0.0.1 only
            var binding = new BasicHttpBinding { HostNameComparisonMode = HostNameComparisonMode.Exact };
            var endpoint = _host.AddServiceEndpoint(typeof(IImsManagement), binding, "");
            endpoint.Behaviors.Add(new AnyAddress());
            XmlSerializerHeadersDispatch.Apply(endpoint);
            _host.Open();
            _rest = new EcomRest(Url, Store);
        }

        public void Dispose()
        {
            _rest.Dispose();
            _host.Close();
        }
    }

    /// <summary>Lets the endpoint at the base address take the messages to .../PersonManagementServiceSync?DomainId=... etc.</summary>
    public class AnyAddress : IEndpointBehavior
    {
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.AddressFilter = new MatchAllMessageFilter();
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
