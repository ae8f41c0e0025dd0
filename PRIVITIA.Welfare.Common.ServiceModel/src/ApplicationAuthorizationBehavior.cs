/*
 * Attaches a shared-key authorization check to WCF contracts or single operations by installing a
 * message inspector on both the client and the dispatch runtime. On the client, the inspector adds
 * an ApplicationAuthorization header carrying a digest, nonce and timestamp generated from the
 * key. On the service, it verifies that header. When the header is absent, it instead requires a
 * boolean flag named by the key to be true in the caller's domain configuration. Applied to an
 * interface, the inspector covers every action; applied to methods, one inspector per key and
 * runtime collects the actions it guards, and all other actions pass through unchecked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Reflection;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    /// <summary>
    /// Defines how WCF application/service authorization is implemented
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Interface)]
    public class ApplicationAuthorizationAttribute : Attribute, IContractBehavior, IOperationBehavior
    {
        /// <summary>
        /// Key shared by client and service. Every Apply method throws when it is null or empty, so
        /// an attribute without a key fails as soon as WCF applies the behavior.
        /// </summary>
        public string AuthorizationKey { get; set; }

        void IContractBehavior.AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        void IContractBehavior.ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            if (string.IsNullOrEmpty(AuthorizationKey))
            {
                throw new Exception("ApplicationAuthentication: AuthorizationKey is missing");
            }
            // Actions is left null here, so this inspector handles every message of the contract.
            clientRuntime.MessageInspectors.Add(new ApplicationAuthorizationInspector(AuthorizationKey));
        }

        void IContractBehavior.ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
            if (string.IsNullOrEmpty(AuthorizationKey))
            {
                throw new Exception("ApplicationAuthentication: AuthorizationKey is missing");
            }
            dispatchRuntime.MessageInspectors.Add(new ApplicationAuthorizationInspector(AuthorizationKey));
        }

        void IContractBehavior.Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
        }
        void IOperationBehavior.AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        void IOperationBehavior.ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
            if (string.IsNullOrEmpty(AuthorizationKey))
            {
                throw new Exception("ApplicationAuthentication: AuthorizationKey is missing");
            }
            // Message inspectors live on the parent runtime, not on the operation, so the
            // operation's action is what limits the shared inspector to the messages of this
            // method.
            AddInspector(clientOperation.Parent.MessageInspectors, clientOperation.Action);
        }

        void IOperationBehavior.ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            if (string.IsNullOrEmpty(AuthorizationKey))
            {
                throw new Exception("ApplicationAuthentication: AuthorizationKey is missing");
            }
            AddInspector(dispatchOperation.Parent.MessageInspectors, dispatchOperation.Action);
        }

        /// <summary>
        /// T is IClientMessageInspector or IDispatchMessageInspector; the inspector implements
        /// both, so the cast on insertion succeeds. Example: two methods keyed K on one contract
        /// end up with a single inspector whose Actions holds both actions, while a method keyed L
        /// in the same runtime gets its own inspector.
        /// </summary>
        private void AddInspector<T>(ICollection<T> inspectors, string action) where T : class
        {
            ApplicationAuthorizationInspector inspector = inspectors.OfType<ApplicationAuthorizationInspector>().FirstOrDefault(i => i.AuthorizationKey == AuthorizationKey);
            if (inspector == null)
            {
                inspector = new ApplicationAuthorizationInspector(AuthorizationKey);
                inspector.Actions = new HashSet<string>();
                inspectors.Add(inspector as T);
            }
            // An inspector found here may have come from the contract-level behavior with Actions
            // null; it then keeps covering all actions and this action is not recorded.
            if (inspector.Actions != null)
            {
                inspector.Actions.Add(action);
            }
        }

        void IOperationBehavior.Validate(OperationDescription operationDescription)
        {
        }
    }

    /// <summary>
    /// Payload of the ApplicationAuthorization header. The three strings come from GenerateValues
    /// on the client and are passed back to AuthenticateKey on the service.
    /// </summary>
    [DataContract]
    public class ApplicationAuthorizationData
    {
        [DataMember]
        public string Digest { get; set; }
        [DataMember]
        public string Nonce { get; set; }
        [DataMember]
        public string Timestamp { get; set; }
    }

    internal class ApplicationAuthorizationInspector : IClientMessageInspector, IDispatchMessageInspector
    {
        private string m_authorizationKey;

        /// <summary>
        /// Null means every action is handled; otherwise only requests whose Action header is in
        /// the set are signed or checked.
        /// </summary>
        internal HashSet<string> Actions;

        internal string AuthorizationKey
        {
            get { return m_authorizationKey; }
        }

        public ApplicationAuthorizationInspector(string authorizationKey)
        {
            m_authorizationKey = authorizationKey;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            if (Actions != null && !Actions.Contains(request.Headers.Action))
            {
                return null;
            }
            ApplicationAuthorizationData data = new ApplicationAuthorizationData();
            string digest;
            string nonce;
            string timestamp;
            // A new provider and fresh values are produced for every outgoing request.
            new ApplicationAuthorizationProvider().GenerateValues(m_authorizationKey, out digest, out nonce, out timestamp);
            data.Digest = digest;
            data.Nonce = nonce;
            data.Timestamp = timestamp;

            MessageHeader<ApplicationAuthorizationData> header = new MessageHeader<ApplicationAuthorizationData>(data);
            // The name and namespace must match the lookup in AfterReceiveRequest; otherwise the
            // service takes the configuration-flag path instead of verifying the digest.
            MessageHeader headerData = header.GetUntypedHeader("ApplicationAuthorization", "urn:PRIVITIA.Welfare.Common.ServiceModel.V1");
            request.Headers.Add(headerData);
            // No correlation state is needed because AfterReceiveReply does nothing.
            return null;
        }

        public object AfterReceiveRequest(ref Message request,
                                          IClientChannel channel,
                                          InstanceContext instanceContext)
        {
            int authorizationHeaderIndex;
            int userContextHeaderIndex = -1;
            string domainId;
            ApplicationAuthorizationData data = null;

            if (Actions != null && !Actions.Contains(request.Headers.Action))
            {
                return null;
            }

            // The signed header takes precedence; the configuration flag decides only when it is
            // absent.
            authorizationHeaderIndex = request.Headers.FindHeader("ApplicationAuthorization", "urn:PRIVITIA.Welfare.Common.ServiceModel.V1");
            if (authorizationHeaderIndex != -1)
            {
                data = request.Headers.GetHeader<ApplicationAuthorizationData>("ApplicationAuthorization", "urn:PRIVITIA.Welfare.Common.ServiceModel.V1");
                // Adding the header to UnderstoodHeaders lets the dispatcher's must-understand
                // check count it as processed.
                request.Headers.UnderstoodHeaders.Add(request.Headers[authorizationHeaderIndex]);
            }

            if (data == null)
            {
                // The domain id comes first from the user-context header, whose name and namespace
                // are the same string, then from the "domain" query parameter of the current HTTP
                // request. Outside an HTTP request, with no such header present, the call fails.
                userContextHeaderIndex = request.Headers.FindHeader("urn:PRIVITIA.Welfare.Common.ServiceModel.V1", "urn:PRIVITIA.Welfare.Common.ServiceModel.V1");
                if (userContextHeaderIndex == -1)
                {
                    if (HttpContext.Current != null && HttpContext.Current.Request != null)
                    {
                        domainId = HttpContext.Current.Request.QueryString["domain"];
                    }
                    else
                    {
                        throw new Exception("urn:PRIVITIA.Welfare.Common.ServiceModel.V1.urn:PRIVITIA.Welfare.Common.ServiceModel.V1 is missing.");
                    }
                }
                else
                {
                    request.Headers.UnderstoodHeaders.Add(request.Headers[userContextHeaderIndex]);
                    domainId = request.Headers.GetHeader<PRIVITIA.Welfare.Common.ServiceModel.V1.UserContextData>("urn:PRIVITIA.Welfare.Common.ServiceModel.V1",
                                                                 "urn:PRIVITIA.Welfare.Common.ServiceModel.V1").DomainId;
                }
                ConfigurationReader reader;
                bool result = false;

                // A domain reader can only be obtained after ConfigurationManager has been
                // initialized.
                if (!ConfigurationManager.IsInitialized)
                {
                    throw new Exception("ConfigurationManager.IsInitialized failed");
                }
                reader = ConfigurationManager.GetReader(domainId);

                // A missing key is treated as a configuration error and raises a plain Exception,
                // while a key present but false is a denial and raises SecurityException. For
                // example, a domain configured with the key set to false rejects every guarded
                // request that arrives without the header.
                if (reader.ContainsKey(m_authorizationKey))
                {
                    result = reader.ReadBool(m_authorizationKey);
                }
                else
                {
                    throw new Exception("AuthorizationKey " + m_authorizationKey + " is undefined");
                }
                if (!result)
                {
                    throw new SecurityException("Access to " + m_authorizationKey + " is missing.");
                }
            }
            else
            {
                ApplicationAuthorizationProvider provider = new ApplicationAuthorizationProvider();
                try
                {
                    // AuthenticateKey signals rejection by throwing, so any exception it raises
                    // counts as denied access.
                    provider.AuthenticateKey(m_authorizationKey, data.Digest, data.Nonce, data.Timestamp);
                }
                catch(Exception x)
                {
                    // The denial is logged under the system domain, not the caller's. The returned
                    // log id travels inside the CommonException so the fault can be matched to the
                    // log entry.
                    SysLogBase log = new SecurityLog("ApplicationAuthorization", PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain.DomainId);
                    String logId = log.ReportError("Access to " + m_authorizationKey + " is denied.", x);

                    throw new CommonException("Access to " + m_authorizationKey + " is denied.", logId, x);
                }
            }
            // Returns null because BeforeSendReply does nothing with the correlation state.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }
}
