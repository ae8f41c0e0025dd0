/*
 * Sends a single message to a remote message gateway over WCF basic HTTP, mapping the caller's
 * Message into the V3 data contract and returning the gateway's message id. Each call to
 * SendMessage or SendMessageAsync builds its own channel factory through CreateChannelFactory,
 * opens one channel, and always aborts the factory when done. The channel factory gets its
 * transport security from the address scheme and gets optional basic credentials. Every request
 * also carries a domain header and a User-Agent header. Gateway faults are turned into
 * CommonException or Exception, and other failures are logged, abort the channel and are converted
 * by ErrorHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;		// for LINQ feature(s) - do not remove unless you investigate ALL C# files in project
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Messaging.Contracts.DataContracts;
using PRIVITIA.Welfare.Common.Messaging.Contracts.ServiceContracts.V4;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.MessageGateway.Contracts.V1.FaultContracts;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Messaging.ServiceAgents
{
	public class MessageGatewayAgentV4
	{
		/// <summary>
		/// A new SysLog is built on every access, bound to the execution context captured at
		/// construction.
		/// </summary>
		private ISysLogBase Log => new SysLog("PRIVITIA.Welfare.Common.MessageGateway", _executionContext);

		readonly string _userName;
		readonly string _password;
		readonly bool _publicEndpoint;
		readonly ExecutionContext _executionContext;
		readonly string _address;
		private readonly IConfigurationManager _configurationManager;

		/// <summary>
		/// A null configurationManager falls back to ConfigurationManager.Instance. The username
		/// and password are used only when publicEndpoint is true and the username is non-empty.
		/// </summary>
		public MessageGatewayAgentV4(ExecutionContext context, string username, string password, string address, bool publicEndpoint, IConfigurationManager configurationManager = null)
		{
			_executionContext = context;
			_userName = username;
			_password = password;
			_address = address;
			_publicEndpoint = publicEndpoint;
			_configurationManager = configurationManager ?? ConfigurationManager.Instance;
		}

		/// <summary>
		/// Builds a fresh factory per call; the credential type is set on the same binding instance
		/// handed to the factory, before any channel is created.
		/// </summary>
		System.ServiceModel.ChannelFactory<T> CreateChannelFactory<T>()
        {
            var endpoint = new EndpointAddress(_address);
            var binding = _address.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase)
	            ? new BasicHttpBinding(BasicHttpSecurityMode.Transport)
	            : new BasicHttpBinding(BasicHttpSecurityMode.None);
            var factory = new System.ServiceModel.ChannelFactory<T>(binding, endpoint);
            if (_publicEndpoint)
            {
	            // A public endpoint with a null or empty username sends no credentials; with a
	            // username it uses HTTP Basic with the stored password.
	            binding.Security.Transport.ClientCredentialType = string.IsNullOrEmpty(_userName)
		            ? HttpClientCredentialType.None
		            : HttpClientCredentialType.Basic;
	            if (binding.Security.Transport.ClientCredentialType == HttpClientCredentialType.Basic)
	            {
		            factory.Credentials.UserName.UserName = _userName;
		            factory.Credentials.UserName.Password = _password;
	            }
            }
            else
            {
	            // A non-public endpoint never sends credentials, even when a username was
	            // supplied.
	            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }

            // Backend transport headers
            var serviceDomain = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId)
	            ? _executionContext.DomainId
	            : _executionContext.CurrentDomain.CloudDomainId;

            // X-API-Domain carries CloudDomainId unless it is null or whitespace, in which case
            // DomainId is used; for example, a CloudDomainId of "  " sends DomainId.
            var headerDictionary = new Dictionary<string, string>
	            {
		            { "X-API-Domain", serviceDomain }, 
		            { "User-Agent", _configurationManager.ApplicationKey }
	            };

            // Adding the behavior to the endpoint makes every channel from this factory send both
            // headers.
            factory.Endpoint.Behaviors.Add(new CustomHttpHeaderBehavior(headerDictionary));

            return factory;
        }

		/// <summary>
		/// The result comes back through messageId; every failure path throws, so callers never
		/// read it unassigned.
		/// </summary>
		public void SendMessage(Message message, string source, out string messageId)
        {
	        var factory = CreateChannelFactory<IMessageGateway>();
	        // The proxy is disposed by the using block after the finally below has already closed
	        // the channel and aborted the factory.
	        using (var proxy = (IDisposable)factory.CreateChannel())
	        {
		        var client = (IMessageGateway)proxy;
		        var channel = (ICommunicationObject)client;
		        try
		        {
			        Contracts.DataContracts.MessageAttachment[] attachments;
			        // A null attachment list becomes an empty array, so the gateway never receives
			        // null Attachments.
			        if (message.Attachments != null)
			        {
				        attachments = new Contracts.DataContracts.MessageAttachment[message.Attachments.Count];
				        for (int i = 0; i < message.Attachments.Count; i++)
				        {
					        attachments[i] = new Contracts.DataContracts.MessageAttachment();
					        attachments[i].Name = message.Attachments[i].Name;
					        // Null or zero-length data leaves Base64Data unset; three bytes 1, 2,
					        // 3 encode as "AQID".
					        if (message.Attachments[i].Data != null && message.Attachments[i].Data.Any())
					        {
						        attachments[i].Base64Data = Convert.ToBase64String(message.Attachments[i].Data);
					        }
					        if (message.Attachments[i].Parameters != null)
					        {
						        // Parameters are copied in the collection's enumeration order, one
						        // key/value pair per slot.
						        attachments[i].Parameters = new MessageAttachmentParameter[message.Attachments[i].Parameters.Count];
						        for (int j = 0; j < message.Attachments[i].Parameters.Count; j++)
						        {
							        attachments[i].Parameters[j] = new MessageAttachmentParameter
							        {
								        Key = message.Attachments[i].Parameters.ElementAt(j).Key,
								        Value = message.Attachments[i].Parameters.ElementAt(j).Value,
							        };
						        }
					        }
				        }
			        }
			        else
			        {
				        attachments = new Contracts.DataContracts.MessageAttachment[] {};
			        }

					// The V4 service contract still takes the V3 message shape; Recipients are
					// passed through as the same reference.
					var serviceMessage = new Contracts.DataContracts.V3.Message
					{
						Type = message.Type,
						Recipients = message.Recipients,
						Subject = message.Subject,
						Text = message.Text,
						Sender = message.Sender,
						Attachments = attachments
					};

					// Same domain rule as the X-API-Domain header, sent here as the explicit
					// domain argument of the call.
					var serviceDomain = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId)
						? _executionContext.DomainId
						: _executionContext.CurrentDomain.CloudDomainId;

					messageId = client.SendMessage(serviceDomain, source, serviceMessage);
		        }
		        catch (FaultException<MessageServiceFault> ex)
		        {
			        // Only ErrorId 1 keeps the gateway's own error text in a CommonException; any
			        // other id yields a plain Exception with the fault message and no inner
			        // exception.
			        if (ex.Detail.ErrorId == 1)
			        {
				        throw new CommonException(ex.Detail.ErrorMessage);
			        }

			        throw new Exception(ex.Message);

				} 
		        catch (FaultException ex)
		        {
			        Log.ReportError("MessageGatewayAgent received an unknown FaultException", ex);
			        throw new Exception("Unknown fault received from server side", ex);
		        }
		        catch (Exception ex)
		        {
			        // Non-fault errors, such as timeouts or communication failures, abort the
			        // channel before ErrorHandler builds the exception to throw.
			        Log.ReportError("An exception occured in MessageGatewayAgent", ex);
			        channel.Abort();
					throw ErrorHandler.CreateFromSystemException(channel, "MessageGatewayAgent", "SendMessage", _executionContext, ex);
				} 
		        finally
		        {
			        // The nested finally makes factory.Abort run even if Close throws.
			        try
			        {
				        channel.Close();
			        }
			        finally
			        {
				        factory.Abort();
			        }
		        }
	        }
        }

	    /// <summary>
	    /// Follows the same mapping, header and fault rules as SendMessage but returns the id. The
	    /// finally block runs only after the awaited call completes or faults.
	    /// </summary>
	    public async Task<string> SendMessageAsync(Message message, string source)
        {
	        var factory = CreateChannelFactory<IMessageGatewayAsync>();
	        using (var channel = (IDisposable) factory.CreateChannel())
	        {
		        var client = (IMessageGatewayAsync) channel;
		        var communicationObject = (ICommunicationObject) channel;
		        try
		        {
			        Contracts.DataContracts.MessageAttachment[] attachments;
			        if (message.Attachments != null)
			        {
				        attachments = new Contracts.DataContracts.MessageAttachment[message.Attachments.Count];
				        for (var i = 0; i < message.Attachments.Count; i++)
				        {
					        attachments[i] = new Contracts.DataContracts.MessageAttachment();
					        attachments[i].Name = message.Attachments[i].Name;
					        if (message.Attachments[i].Data != null && message.Attachments[i].Data.Any())
					        {
						        attachments[i].Base64Data = Convert.ToBase64String(message.Attachments[i].Data);
					        }
					        if (message.Attachments[i].Parameters != null)
					        {
						        attachments[i].Parameters = new MessageAttachmentParameter[message.Attachments[i].Parameters.Count];
						        for (int j = 0; j < message.Attachments[i].Parameters.Count; j++)
						        {
							        attachments[i].Parameters[j] = new MessageAttachmentParameter
							        {
								        Key = message.Attachments[i].Parameters.ElementAt(j).Key,
								        Value = message.Attachments[i].Parameters.ElementAt(j).Value,
							        };
						        }
					        }
				        }
			        }
			        else
			        {
				        attachments = new Contracts.DataContracts.MessageAttachment[] { };
			        }

			        var serviceMessage = new Contracts.DataContracts.V3.Message
			        {
				        Type = message.Type,
				        Recipients = message.Recipients,
				        Subject = message.Subject,
				        Text = message.Text,
				        Sender = message.Sender,
				        Attachments = attachments
			        };

			        var serviceDomain = string.IsNullOrWhiteSpace(_executionContext.CurrentDomain.CloudDomainId)
				        ? _executionContext.DomainId
				        : _executionContext.CurrentDomain.CloudDomainId;

			        // ConfigureAwait(false) lets the continuation run without the caller's
			        // synchronization context.
			        return await client.SendMessageAsync(serviceDomain, source, serviceMessage)
				        .ConfigureAwait(false);
		        }
		        catch (FaultException<MessageServiceFault> ex)
		        {
			        if (ex.Detail.ErrorId == 1)
			        {
				        throw new CommonException(ex.Detail.ErrorMessage);
			        }

			        throw new Exception(ex.Message);

		        }
		        catch (FaultException ex)
		        {
			        Log.ReportError("MessageGatewayAgent received an unknown FaultException", ex);
			        throw new Exception("Unknown fault received from server side", ex);
		        }
		        catch (Exception ex)
		        {
			        Log.ReportError("An exception occured in MessageGatewayAgent", ex);
			        communicationObject.Abort();
			        // The operation name passed is "SendMessage", the same as in the synchronous
			        // path, so both paths report identically.
			        throw ErrorHandler.CreateFromSystemException(communicationObject, "MessageGatewayAgent", "SendMessage", _executionContext, ex);
		        }
		        finally
		        {
			        try
			        {
				        communicationObject.Close();
			        }
			        finally
			        {
				        factory.Abort();
			        }
		        }
	        }
        }
    }
}
