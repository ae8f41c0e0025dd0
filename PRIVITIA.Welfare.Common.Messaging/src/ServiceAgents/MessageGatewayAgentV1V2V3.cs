/*
 * Sends messages to a remote message gateway over WCF basic HTTP, with one agent class for each of
 * three service contract versions. Each send builds a fresh channel factory through
 * CreateChannelFactory, opens one channel, maps the caller's Message into the contract's data
 * type, calls the gateway with the resolved domain and the source, and returns the message id it
 * gets back. The factory picks transport security from the address scheme, adds Basic credentials
 * only for public endpoints that have a user name, and attaches an endpoint behavior carrying
 * X-API-Domain and User-Agent headers. Gateway faults, unknown faults and other failures are
 * turned into different exception types, and the channel and factory are shut down on every path
 * out of the try block.
 */
using PRIVITIA.Welfare.Common.ServiceModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Messaging.ServiceAgents
{
    /// <summary>
    /// Agent for the V1 service contracts; it holds only connection settings, so every send builds
    /// and tears down its own factory and channel.
    /// </summary>
    class MessageGatewayAgentV1
    {
        /// <summary>
        /// Only stores the settings; nothing is validated or opened here, so a null or malformed
        /// address first fails when a send calls CreateChannelFactory.
        /// </summary>
        public MessageGatewayAgentV1(ExecutionContext context, string username, string password, string address, bool publicEndpoint, IConfigurationManager configurationManager = null)
        {
            _executionContext = context;
            _userName = username;
            _password = password;
            _address = address;
            _publicEndpoint = publicEndpoint;

            // When no configuration manager is passed, the shared ConfigurationManager.Instance
            // supplies the ApplicationKey later used as the User-Agent header.
            _configurationManager = configurationManager ?? ConfigurationManager.Instance;
        }

        /// <summary>
        /// Builds an unopened factory for contract T, and the caller creates channels from it.
        /// Because it runs before the send's try block, failures here, such as a null address,
        /// reach the caller without being logged or wrapped.
        /// </summary>
        System.ServiceModel.ChannelFactory<T> CreateChannelFactory<T>()
        {
            var endpointAddress = new EndpointAddress(_address);
            var binding = _address.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                ? new BasicHttpBinding(BasicHttpSecurityMode.Transport)
                : new BasicHttpBinding(BasicHttpSecurityMode.None);

            var channelFactory = new System.ServiceModel.ChannelFactory<T>(binding, endpointAddress);

            // Setup authentication https://msdn.microsoft.com/en-us/library/ms751514(v=vs.110).aspx

            // For public endpoint use username & password if provided
            if (_publicEndpoint)
            {
                // Basic credentials are used only when a user name is present; a null or empty
                // user name gives None, and the stored password is then never applied.
                binding.Security.Transport.ClientCredentialType = string.IsNullOrEmpty(_userName) ? HttpClientCredentialType.None : HttpClientCredentialType.Basic;
                if (binding.Security.Transport.ClientCredentialType == HttpClientCredentialType.Basic)
                {
                    channelFactory.Credentials.UserName.UserName = _userName;
                    channelFactory.Credentials.UserName.Password = _password;
                }
            }
            // For private endpoint send no client credentials
            else
            {
                // Private endpoints always send no client credentials, even when a user name and
                // password were supplied.
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }

            // A CloudDomainId that is null, empty or only whitespace falls back to DomainId; for
            // example CloudDomainId "  " and DomainId "42" give "42".
            var domainValue = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId) ? _executionContext.DomainId : _executionContext.CurrentDomain.CloudDomainId;

            // The same domain rule is used again in each send, so the header and the call's first
            // argument carry the same value unless the execution context changes in between.
            var headersToAdd = new Dictionary<string, string>
            {
                { "X-API-Domain", domainValue },
                { "User-Agent", _configurationManager.ApplicationKey }
            };

            // The behavior is added before any channel exists, so every channel this factory
            // creates carries the two headers.
            var customEndpointBehavior = new CustomHttpHeaderBehavior(headersToAdd);

            channelFactory.Endpoint.Behaviors.Add(customEndpointBehavior);

            return channelFactory;
        }

        /// <summary>
        /// Sends one message synchronously and returns the gateway's id through messageId; the id
        /// is assigned only on success, since every failure path throws.
        /// </summary>
        public void SendMessage(Message message, string source, out string messageId)
        {
            var channelFactory = CreateChannelFactory<PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.ServiceContracts.IMessageGateway>();

            // The channel proxy is used under three views: IDisposable for the using block, the
            // service contract for the call and ICommunicationObject for Close and Abort.
            using (var disposableChannel = (IDisposable)channelFactory.CreateChannel())
            {
                var channel = (MessageGateway.Contracts.V1.ServiceContracts.IMessageGateway)disposableChannel;
                var communicationObject = (ICommunicationObject)disposableChannel;

                try
                {
                    // Attachments are flattened by Map into name and Base64 pairs; the other
                    // fields are passed through unchanged.
                    var messageData = new MessageGateway.Contracts.V1.DataContracts.Message
                    {
                        Type = message.Type,
                        Recipients = message.Recipients,
                        Subject = message.Subject,
                        Text = message.Text,
                        Attachments = Map(message.Attachments),
                        Sender = message.Sender
                    };

                    var domainValue = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId)
                        ? _executionContext.DomainId
                        : _executionContext.CurrentDomain.CloudDomainId;

                    // Only this call and the mapping above it run inside the try, so only their
                    // errors pass through the catch clauses below.
                    messageId = channel.SendMessage(domainValue, source, messageData);
                }
                catch (FaultException<MessageGateway.Contracts.V1.FaultContracts.MessageServiceFault> e)
                {
                    // ErrorId 1 is the one gateway fault surfaced as a CommonException; any other
                    // gateway fault detail becomes a plain Exception with the fault message and no
                    // inner exception.
                    if (e.Detail.ErrorId == 1)
                    {
                        throw new CommonException(e.Message);
                    }

                    // Exceptions thrown from a catch clause are not caught by the later clauses of
                    // the same try, so gateway faults are neither logged nor aborted here; the
                    // finally block still runs.
                    throw new Exception(e.Message);
                }
                catch (FaultException e)
                {
                    // Catches FaultExceptions whose detail is not a MessageServiceFault; they are
                    // logged, then rethrown with the original as the inner exception.
                    Log.ReportError("MessageGatewayAgent received an unknown FaultException", e);

                    throw new Exception("Unknown fault received from server side", e);
                }
                catch (Exception e)
                {
                    // Everything else, including a null attachment Data rejected by
                    // Convert.ToBase64String inside Map, is logged here.
                    Log.ReportError("An exception occured in MessageGatewayAgent", e);

                    // The channel is aborted before the wrapped exception is built and thrown, so
                    // ErrorHandler receives it already aborted.
                    communicationObject.Abort();
                    // The agent and operation names passed here are fixed strings, the same for
                    // the async method and for every contract version.
                    throw ErrorHandler.CreateFromSystemException(communicationObject, "MessageGatewayAgent", "SendMessage", _executionContext, e);
                }
                finally
                {
                    // The nested try makes sure the factory is aborted even if closing the channel
                    // throws; the using block then disposes the channel after both.
                    try
                    {
                        communicationObject.Close();
                    }
                    finally
                    {
                        // Abort drops the factory at once instead of closing it gracefully, which
                        // is possible because each factory serves only this one call.
                        channelFactory.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Async counterpart of SendMessage using the V1 async contract; the mapping, domain rule,
        /// fault translation and cleanup are the same, and the id is returned as the task's result.
        /// </summary>
        public async Task<string> SendMessageAsync(Message message, string source)
        {
            System.ServiceModel.ChannelFactory<MessageGateway.Contracts.V1.ServiceContracts.IMessageGatewayAsync> channelFactory = CreateChannelFactory<MessageGateway.Contracts.V1.ServiceContracts.IMessageGatewayAsync>();
            using (var disposableChannel = (IDisposable)channelFactory.CreateChannel())
            {
                var channel = (MessageGateway.Contracts.V1.ServiceContracts.IMessageGatewayAsync)disposableChannel;
                var communicationObject = (ICommunicationObject)disposableChannel;

                try
                {
                    var messageData = new MessageGateway.Contracts.V1.DataContracts.Message
                    {
                        Type = message.Type,
                        Recipients = message.Recipients,
                        Subject = message.Subject,
                        Text = message.Text,
                        Attachments = Map(message.Attachments),
                        Sender = message.Sender
                    };

                    var domainValue = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId)
                        ? _executionContext.DomainId
                        : _executionContext.CurrentDomain.CloudDomainId;

                    // ConfigureAwait(false) lets the rest of the method, including the finally
                    // block and disposal, continue without returning to the caller's
                    // synchronization context.
                    return await channel.SendMessageAsync(domainValue, source, messageData).ConfigureAwait(false);
                }
                catch (FaultException<MessageGateway.Contracts.V1.FaultContracts.MessageServiceFault> e)
                {
                    // The error handling matches SendMessage, so a caller sees the same exception
                    // types whether it sends synchronously or asynchronously.
                    if (e.Detail.ErrorId == 1)
                    {
                        throw new CommonException(e.Message);
                    }

                    throw new Exception(e.Message);
                }
                catch (FaultException e)
                {
                    Log.ReportError("MessageGatewayAgent received an unknown FaultException", e);

                    throw new Exception("Unknown fault received from server side", e);
                }
                catch (Exception e)
                {
                    Log.ReportError("An exception occured in MessageGatewayAgent", e);

                    communicationObject.Abort();
                    throw ErrorHandler.CreateFromSystemException(communicationObject, "MessageGatewayAgent", "SendMessage", _executionContext, e);
                }
                finally
                {
                    // This cleanup runs only after the awaited call has finished or failed, so the
                    // channel stays open for the whole request.
                    try
                    {
                        communicationObject.Close();
                    }
                    finally
                    {
                        channelFactory.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Turns each attachment into a two-element array of Name and Base64 Data, in input order;
        /// null input gives an empty array rather than null. For example, Data { 1, 2, 3 } becomes
        /// "AQID".
        /// </summary>
        static string[][] Map(IEnumerable<MessageAttachment> messageAttachments)
        {
            // Empty Data becomes an empty string, but null Data makes Convert.ToBase64String throw
            // ArgumentNullException.
            return messageAttachments?
                .Select(messageAttachment => new[] { messageAttachment.Name, Convert.ToBase64String(messageAttachment.Data) })
                .ToArray() ?? new string[0][];
        }


        /// <summary>
        /// A new SysLog is created on each access, bound to this agent's execution context.
        /// </summary>
        Diagnostics.ISysLogBase Log => new Diagnostics.SysLog("PRIVITIA.Welfare.Common.MessageGateway", _executionContext);

        /// <summary>
        /// All settings are readonly and set once in the constructor, so any factory built by this
        /// instance uses the same address, credentials and context.
        /// </summary>
        private readonly string _userName;
        private readonly string _password;
        private readonly bool _publicEndpoint;
        private readonly ExecutionContext _executionContext;
        private readonly string _address;
        private readonly IConfigurationManager _configurationManager;
    }

    /// <summary>
    /// Agent for the V2 service contracts; it differs from the V1 agent only in the service
    /// contract interfaces it opens channels for.
    /// </summary>
    class MessageGatewayAgentV2
    {
        public MessageGatewayAgentV2(ExecutionContext context, string username, string password, string address, bool publicEndpoint, IConfigurationManager configurationManager = null)
        {
            _executionContext = context;
            _userName = username;
            _password = password;
            _address = address;
            _publicEndpoint = publicEndpoint;

            _configurationManager = configurationManager ?? ConfigurationManager.Instance;
        }

        System.ServiceModel.ChannelFactory<T> CreateChannelFactory<T>()
        {
            var endpointAddress = new EndpointAddress(_address);
            var binding = _address.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                ? new BasicHttpBinding(BasicHttpSecurityMode.Transport)
                : new BasicHttpBinding(BasicHttpSecurityMode.None);

            var channelFactory = new System.ServiceModel.ChannelFactory<T>(binding, endpointAddress);

            // Setup authentication https://msdn.microsoft.com/en-us/library/ms751514(v=vs.110).aspx

            // For public endpoint use username & password if provided
            if (_publicEndpoint)
            {
                binding.Security.Transport.ClientCredentialType = string.IsNullOrEmpty(_userName) ? HttpClientCredentialType.None : HttpClientCredentialType.Basic;
                if (binding.Security.Transport.ClientCredentialType == HttpClientCredentialType.Basic)
                {
                    channelFactory.Credentials.UserName.UserName = _userName;
                    channelFactory.Credentials.UserName.Password = _password;
                }
            }
            // For private endpoint send no client credentials
            else
            {
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }

            var domainValue = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId) ? _executionContext.DomainId : _executionContext.CurrentDomain.CloudDomainId;

            var headersToAdd = new Dictionary<string, string>
            {
                { "X-API-Domain", domainValue },
                { "User-Agent", _configurationManager.ApplicationKey }
            };

            var customEndpointBehavior = new CustomHttpHeaderBehavior(headersToAdd);

            channelFactory.Endpoint.Behaviors.Add(customEndpointBehavior);

            return channelFactory;
        }

        /// <summary>
        /// Opens a V2 contract channel, but the message it sends and the fault detail it catches
        /// are still the V1 data and fault contract types.
        /// </summary>
        public void SendMessage(Message message, string source, out string messageId)
        {
            var channelFactory = CreateChannelFactory<PRIVITIA.Welfare.Common.MessageGateway.Contracts.V2.ServiceContracts.IMessageGateway>();

            using (var disposableChannel = (IDisposable)channelFactory.CreateChannel())
            {
                var channel = (MessageGateway.Contracts.V2.ServiceContracts.IMessageGateway)disposableChannel;
                var communicationObject = (ICommunicationObject)disposableChannel;

                try
                {
                    // The message is mapped exactly as in the V1 agent, with attachments flattened
                    // by this class's own Map.
                    var messageData = new MessageGateway.Contracts.V1.DataContracts.Message
                    {
                        Type = message.Type,
                        Recipients = message.Recipients,
                        Subject = message.Subject,
                        Text = message.Text,
                        Attachments = Map(message.Attachments),
                        Sender = message.Sender
                    };

                    var domainValue = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId)
                        ? _executionContext.DomainId
                        : _executionContext.CurrentDomain.CloudDomainId;

                    // On success messageId holds the gateway's id; every failure leaves the method
                    // by throwing, so callers never read an unassigned id.
                    messageId = channel.SendMessage(domainValue, source, messageData);
                }
                catch (FaultException<MessageGateway.Contracts.V1.FaultContracts.MessageServiceFault> e)
                {
                    if (e.Detail.ErrorId == 1)
                    {
                        // As in V1, only the fault message text is kept and the original fault is
                        // not attached as the inner exception.
                        throw new CommonException(e.Message);
                    }

                    throw new Exception(e.Message);
                }
                catch (FaultException e)
                {
                    Log.ReportError("MessageGatewayAgent received an unknown FaultException", e);

                    throw new Exception("Unknown fault received from server side", e);
                }
                catch (Exception e)
                {
                    Log.ReportError("An exception occured in MessageGatewayAgent", e);

                    communicationObject.Abort();
                    throw ErrorHandler.CreateFromSystemException(communicationObject, "MessageGatewayAgent", "SendMessage", _executionContext, e);
                }
                finally
                {
                    try
                    {
                        communicationObject.Close();
                    }
                    finally
                    {
                        channelFactory.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Async V2 send with the same mapping, error translation and cleanup order as the
        /// synchronous method.
        /// </summary>
        public async Task<string> SendMessageAsync(Message message, string source)
        {
            System.ServiceModel.ChannelFactory<MessageGateway.Contracts.V2.ServiceContracts.IMessageGatewayAsync> channelFactory = CreateChannelFactory<MessageGateway.Contracts.V2.ServiceContracts.IMessageGatewayAsync>();
            using (var disposableChannel = (IDisposable)channelFactory.CreateChannel())
            {
                var channel = (MessageGateway.Contracts.V2.ServiceContracts.IMessageGatewayAsync)disposableChannel;
                var communicationObject = (ICommunicationObject)disposableChannel;

                try
                {
                    var messageData = new MessageGateway.Contracts.V1.DataContracts.Message
                    {
                        Type = message.Type,
                        Recipients = message.Recipients,
                        Subject = message.Subject,
                        Text = message.Text,
                        Attachments = Map(message.Attachments),
                        Sender = message.Sender
                    };

                    var domainValue = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId)
                        ? _executionContext.DomainId
                        : _executionContext.CurrentDomain.CloudDomainId;

                    // The awaited result is the gateway's message id, passed straight back to the
                    // caller.
                    return await channel.SendMessageAsync(domainValue, source, messageData).ConfigureAwait(false);
                }
                catch (FaultException<MessageGateway.Contracts.V1.FaultContracts.MessageServiceFault> e)
                {
                    if (e.Detail.ErrorId == 1)
                    {
                        throw new CommonException(e.Message);
                    }

                    throw new Exception(e.Message);
                }
                catch (FaultException e)
                {
                    Log.ReportError("MessageGatewayAgent received an unknown FaultException", e);

                    throw new Exception("Unknown fault received from server side", e);
                }
                catch (Exception e)
                {
                    Log.ReportError("An exception occured in MessageGatewayAgent", e);

                    communicationObject.Abort();
                    throw ErrorHandler.CreateFromSystemException(communicationObject, "MessageGatewayAgent", "SendMessage", _executionContext, e);
                }
                finally
                {
                    try
                    {
                        communicationObject.Close();
                    }
                    finally
                    {
                        channelFactory.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Same attachment flattening as the V1 agent's Map: null input becomes an empty array, and
        /// each element is a name and Base64 pair.
        /// </summary>
        static string[][] Map(IEnumerable<MessageAttachment> messageAttachments)
        {
            return messageAttachments?
                .Select(messageAttachment => new[] { messageAttachment.Name, Convert.ToBase64String(messageAttachment.Data) })
                .ToArray() ?? new string[0][];
        }


        /// <summary>
        /// Uses the same log source name as the other two agents, so entries from all versions
        /// appear under one source.
        /// </summary>
        Diagnostics.ISysLogBase Log => new Diagnostics.SysLog("PRIVITIA.Welfare.Common.MessageGateway", _executionContext);

        private readonly string _userName;
        private readonly string _password;
        private readonly bool _publicEndpoint;
        private readonly ExecutionContext _executionContext;
        private readonly string _address;
        private readonly IConfigurationManager _configurationManager;
    }

    /// <summary>
    /// Agent for the V3 contracts, which send attachments as structured objects with optional key
    /// and value parameters instead of string pairs.
    /// </summary>
    class MessageGatewayAgentV3
    {

        /// <summary>
        /// Takes the same settings as the V1 and V2 agents, and its CreateChannelFactory applies
        /// the same security and header rules.
        /// </summary>
        public MessageGatewayAgentV3(ExecutionContext context, string username, string password, string address, bool publicEndpoint, IConfigurationManager configurationManager = null)
        {
            _executionContext = context;
            _userName = username;
            _password = password;
            _address = address;
            _publicEndpoint = publicEndpoint;

            _configurationManager = configurationManager ?? ConfigurationManager.Instance;
        }

        System.ServiceModel.ChannelFactory<T> CreateChannelFactory<T>()
        {
            var endpointAddress = new EndpointAddress(_address);
            var binding = _address.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                ? new BasicHttpBinding(BasicHttpSecurityMode.Transport)
                : new BasicHttpBinding(BasicHttpSecurityMode.None);

            var channelFactory = new System.ServiceModel.ChannelFactory<T>(binding, endpointAddress);

            // Setup authentication https://msdn.microsoft.com/en-us/library/ms751514(v=vs.110).aspx

            // For public endpoint use username & password if provided
            if (_publicEndpoint)
            {
                binding.Security.Transport.ClientCredentialType = string.IsNullOrEmpty(_userName) ? HttpClientCredentialType.None : HttpClientCredentialType.Basic;
                if (binding.Security.Transport.ClientCredentialType == HttpClientCredentialType.Basic)
                {
                    channelFactory.Credentials.UserName.UserName = _userName;
                    channelFactory.Credentials.UserName.Password = _password;
                }
            }
            // For private endpoint send no client credentials
            else
            {
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }

            var domainValue = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId) ? _executionContext.DomainId : _executionContext.CurrentDomain.CloudDomainId;

            var headersToAdd = new Dictionary<string, string>
            {
                { "X-API-Domain", domainValue },
                { "User-Agent", _configurationManager.ApplicationKey }
            };

            var customEndpointBehavior = new CustomHttpHeaderBehavior(headersToAdd);

            channelFactory.Endpoint.Behaviors.Add(customEndpointBehavior);

            return channelFactory;
        }

        /// <summary>
        /// Sends one message through the V3 contract. Attachment mapping is done inline here
        /// instead of through a Map helper, and gateway faults keep the original exception as their
        /// inner exception.
        /// </summary>
        public void SendMessage(Message message, string source, out string messageId)
        {
            var channelFactory = CreateChannelFactory<Contracts.ServiceContracts.V3.IMessageGateway>();

            using (var disposableChannel = (IDisposable)channelFactory.CreateChannel())
            {
                var channel = (Contracts.ServiceContracts.V3.IMessageGateway)disposableChannel;
                var communicationObject = (ICommunicationObject)disposableChannel;

                try
                {
                    // Stays empty rather than null when the message has no attachments, matching
                    // what Map does in the other agents.
                    Contracts.DataContracts.MessageAttachment[] attachments;

                    if (message.Attachments != null)
                    {
                        // The target array is sized from Attachments.Count up front and filled by
                        // index, so the output order matches the input order.
                        attachments = new Contracts.DataContracts.MessageAttachment[message.Attachments.Count];

                        for (int i = 0; i < message.Attachments.Count; i++)
                        {
                            attachments[i] = new Contracts.DataContracts.MessageAttachment();
                            attachments[i].Name = message.Attachments[i].Name;

                            // Null or empty Data is skipped instead of encoded, so such an
                            // attachment is sent with Base64Data left unassigned rather than
                            // failing.
                            if (message.Attachments[i].Data != null && message.Attachments[i].Data.Any())
                            {
                                attachments[i].Base64Data = Convert.ToBase64String(message.Attachments[i].Data);
                            }

                            // Parameters are copied only when present; with null Parameters the
                            // attachment's Parameters property is left unassigned.
                            if (message.Attachments[i].Parameters != null)
                            {
                                attachments[i].Parameters = new Contracts.DataContracts.MessageAttachmentParameter[message.Attachments[i].Parameters.Count];
                                for (int j = 0; j < message.Attachments[i].Parameters.Count; j++)
                                {
                                    // Each pair is copied by its position in the parameters'
                                    // enumeration order, so the gateway gets the pairs in that
                                    // same order.
                                    attachments[i].Parameters[j] = new Contracts.DataContracts.MessageAttachmentParameter
                                    {
                                        Key = message.Attachments[i].Parameters.ElementAt(j).Key,
                                        Value = message.Attachments[i].Parameters.ElementAt(j).Value
                                    };
                                }
                            }
                        }
                    }
                    else
                    {
                        // Null Attachments give a zero-length array, so the V3 message always
                        // carries an attachment array.
                        attachments = new Contracts.DataContracts.MessageAttachment[0];
                    }

                    // Built with the V3 data contract and the attachment array mapped above; the
                    // other fields are copied as they are.
                    var messageData = new Contracts.DataContracts.V3.Message
                    {
                        Type = message.Type,
                        Recipients = message.Recipients,
                        Subject = message.Subject,
                        Text = message.Text,
                        Sender = message.Sender,
                        Attachments = attachments
                    };

                    var domainValue = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId)
                        ? _executionContext.DomainId
                        : _executionContext.CurrentDomain.CloudDomainId;

                    // Same domain fallback as in the header: CloudDomainId unless it is blank,
                    // otherwise DomainId.
                    messageId = channel.SendMessage(domainValue, source, messageData);
                }
                catch (FaultException<MessageGateway.Contracts.V1.FaultContracts.MessageServiceFault> e)
                {
                    if (e.Detail.ErrorId == 1)
                    {
                        // Unlike V1 and V2, the CommonException uses the fault detail's
                        // ErrorMessage and keeps the fault as its inner exception.
                        throw new CommonException(e.Detail.ErrorMessage, e);
                    }

                    // Non-1 gateway faults also keep the original fault as the inner exception
                    // here.
                    throw new Exception(e.Message, e);
                }
                catch (FaultException e)
                {
                    Log.ReportError("MessageGatewayAgent received an unknown FaultException", e);

                    throw new Exception("Unknown fault received from server side", e);
                }
                catch (Exception e)
                {
                    Log.ReportError("An exception occured in MessageGatewayAgent", e);

                    communicationObject.Abort();
                    throw ErrorHandler.CreateFromSystemException(communicationObject, "MessageGatewayAgent", "SendMessage", _executionContext, e);
                }
                finally
                {
                    try
                    {
                        // The channel is closed and the factory aborted on every exit, as in the
                        // other agents, before the using block disposes the channel.
                        communicationObject.Close();
                    }
                    finally
                    {
                        channelFactory.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Async V3 send; it builds the same attachment structure as the synchronous method and
        /// returns the gateway's id as the task result.
        /// </summary>
        public async Task<string> SendMessageAsync(Message message, string source)
        {
            System.ServiceModel.ChannelFactory<Contracts.ServiceContracts.V3.IMessageGatewayAsync> channelFactory = CreateChannelFactory<Contracts.ServiceContracts.V3.IMessageGatewayAsync>();
            using (var disposableChannel = (IDisposable)channelFactory.CreateChannel())
            {
                var channel = (Contracts.ServiceContracts.V3.IMessageGatewayAsync)disposableChannel;
                var communicationObject = (ICommunicationObject)disposableChannel;

                try
                {
                    Contracts.DataContracts.MessageAttachment[] attachments;

                    if (message.Attachments != null)
                    {
                        attachments = new Contracts.DataContracts.MessageAttachment[message.Attachments.Count];

                        for (int i = 0; i < message.Attachments.Count; i++)
                        {
                            attachments[i] = new Contracts.DataContracts.MessageAttachment
                            {
                                Name = message.Attachments[i].Name
                            };
                            // This checks Length where the synchronous method calls Any(); both
                            // treat null or zero-length Data the same, leaving Base64Data
                            // unassigned.
                            if (message.Attachments[i].Data != null && message.Attachments[i].Data.Length > 0)
                            {
                                attachments[i].Base64Data = Convert.ToBase64String(message.Attachments[i].Data);
                            }

                            if (message.Attachments[i].Parameters != null)
                            {
                                attachments[i].Parameters = new Contracts.DataContracts.MessageAttachmentParameter[message.Attachments[i].Parameters.Count];
                                for (int j = 0; j < message.Attachments[i].Parameters.Count; j++)
                                {
                                    attachments[i].Parameters[j] = new Contracts.DataContracts.MessageAttachmentParameter
                                    {
                                        Key = message.Attachments[i].Parameters.ElementAt(j).Key,
                                        Value = message.Attachments[i].Parameters.ElementAt(j).Value
                                    };
                                }
                            }
                        }
                    }
                    else
                    {
                        attachments = new Contracts.DataContracts.MessageAttachment[0];
                    }

                    var messageData = new Contracts.DataContracts.V3.Message
                    {
                        Type = message.Type,
                        Recipients = message.Recipients,
                        Subject = message.Subject,
                        Text = message.Text,
                        Sender = message.Sender,
                        Attachments = attachments
                    };

                    var domainValue = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId)
                        ? _executionContext.DomainId
                        : _executionContext.CurrentDomain.CloudDomainId;

                    // The awaited call finishes before the finally block closes the channel and
                    // aborts the factory.
                    return await channel.SendMessageAsync(domainValue, source, messageData).ConfigureAwait(false);
                }
                catch (FaultException<MessageGateway.Contracts.V1.FaultContracts.MessageServiceFault> e)
                {
                    if (e.Detail.ErrorId == 1)
                    {
                        // Keeps the gateway's ErrorMessage and the original fault, the same as the
                        // synchronous V3 method.
                        throw new CommonException(e.Detail.ErrorMessage, e);
                    }

                    throw new Exception(e.Message, e);
                }
                catch (FaultException e)
                {
                    Log.ReportError("MessageGatewayAgent received an unknown FaultException", e);

                    throw new Exception("Unknown fault received from server side", e);
                }
                catch (Exception e)
                {
                    Log.ReportError("An exception occured in MessageGatewayAgent", e);

                    communicationObject.Abort();
                    throw ErrorHandler.CreateFromSystemException(communicationObject, "MessageGatewayAgent", "SendMessage", _executionContext, e);
                }
                finally
                {
                    try
                    {
                        communicationObject.Close();
                    }
                    finally
                    {
                        channelFactory.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// A new log instance is made per access, tied to this agent's execution context.
        /// </summary>
        Diagnostics.ISysLogBase Log => new Diagnostics.SysLog("PRIVITIA.Welfare.Common.MessageGateway", _executionContext);

        /// <summary>
        /// These settings are fixed at construction and read each time CreateChannelFactory builds
        /// a new factory.
        /// </summary>
        private readonly string _userName;
        private readonly string _password;
        private readonly bool _publicEndpoint;
        private readonly ExecutionContext _executionContext;
        private readonly string _address;
        private readonly IConfigurationManager _configurationManager;
    }
}
