/*
 * Static client that asks an identity provider service to create artifacts for an identity key, or
 * to resolve an artifact back to a Token. Each public call finds the service address from the key
 * or artifact itself. The value is descrambled, one segment of it names an entity, and the system
 * domain's configuration maps that entity to a URI. The System_UseRestIpService feature on the
 * system domain chooses between a REST client built on a trimmed base address and a WCF channel on
 * the full address. On the WCF path, ArtifactServiceFault faults become CommonException with the
 * fault's id and correlation id, and other failures go through ErrorHandler.
 */
using System;
using System.ServiceModel;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.ServiceModel.V1.DataContracts;
using PRIVITIA.Welfare.Common.ServiceModel.V1.FaultContracts;
using PRIVITIA.Welfare.Common.ServiceModel.V1.ServiceContracts;
using PRIVITIA.Welfare.Common.Security;
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	public class ArtifactClient
	{
		/// <summary>
		/// Trims the configured URI to a base address for the REST client. Anything from
		/// 'V1/IdentityProvider.svc' and then from 'ArtifactService' onward is cut,
		/// case-insensitively, and a trailing slash is ensured. For example,
		/// '.../svc/ArtifactService2' becomes '.../svc/'.
		/// </summary>
		private static string ToBaseAddress(string keyOrArtifact)
		{
			var art2Address = ToAddress(keyOrArtifact);
			var index = art2Address.IndexOf("V1/IdentityProvider.svc", StringComparison.InvariantCultureIgnoreCase);
			if (index >= 0)
			{
				art2Address = art2Address.Substring(0, index);
			}
			index = art2Address.IndexOf("ArtifactService", StringComparison.InvariantCultureIgnoreCase);
			if (index >= 0)
			{
				art2Address = art2Address.Substring(0, index);
			}
			if (!art2Address.EndsWith("/"))
			{
				art2Address += "/";
			}
			return art2Address;
		}
		private static string ToAddress(string keyOrArtifact)
		{
			try
			{
				String descrambled = Scrambler.Descramble(keyOrArtifact);
				// Split('0')[1] is the text between the first and second '0'. If the input has no
				// '0', the index throws and control lands in the catch below.
				var entityAdress = descrambled.Split('0')[1];
				return ConfigurationManager.GetReader(ConfigurationManager.SystemDomain.DomainId).ReadUri(string.Format("mak://{0}/ArtifactService2", entityAdress)).ToString();
			}
			catch (Exception e)
			{
				// Any failure in descrambling, splitting or the configuration lookup is logged
				// with the input's length rather than its value. It is then rethrown as
				// CommonException with error id 1 and the correlation id returned by the log.
				SysLogBase log = new SysLog("ArtifactAgent", ConfigurationManager.SystemDomain.DomainId);
				string message = "Identity Provider address failed.";
				log.AddInformation("KeyOrArtifact", keyOrArtifact == null ? "(null)" : "length " + keyOrArtifact.Length);
				// Null and empty inputs get a specific suffix on the message; other inputs keep
				// the generic text.
				if (keyOrArtifact == null)
				{
					message += " Nothing to parse.";
				}
				else if (keyOrArtifact == String.Empty)
				{
					message += " Empty string.";
				}
				string correlationId = log.ReportError(message, e);
				throw new CommonException<ArtifactClient>(message, 1, correlationId);
			}
		}
		public static string CreateArtifact(string identityKey)
		{
			// On the REST path there is no try block, so exceptions from the REST client reach the
			// caller unwrapped.
			if (FeatureControl.HasFeature(ConfigurationManager.SystemDomain, "System_UseRestIpService"))
			{
				var artifactSevice = new RestArtifactService(new Uri(ToBaseAddress(identityKey)));
				return artifactSevice.CreateArtifact(new CreateArtifactRequest { IdentityKey = identityKey }).Artifact;
			}
			// The channel is created before the try block, so a failure in ToAddress or in channel
			// creation escapes without ErrorHandler wrapping.
			IArtifactService client = new IntranetChannelFactoryManager().CreateChannel<IArtifactService>(new EndpointAddress(ToAddress(identityKey)), null);
			try
			{
				// On the WCF path, DomainId is sent as an empty string in every request this class
				// builds.
				var request = new CreateArtifactRequest
				{
					IdentityKey = identityKey,
					DomainId = string.Empty
				};
				// The channel is closed right after a successful call, or in the typed-fault
				// catch. For other errors, ErrorHandler is handed the channel instead.
				var response = client.CreateArtifact(request);
				((ICommunicationObject)client).Close();
				return response.Artifact;
			}
			catch (FaultException<ArtifactServiceFault> fe)
			{
				((ICommunicationObject)client).Close();
				// The server's ErrorId and CorrelationId are carried over into the
				// CommonException.
				throw new CommonException<ArtifactClient>(fe.Message, fe.Detail.ErrorId, fe.Detail.CorrelationId);
			}
			catch (Exception e)
			{
				// Every other exception is converted by ErrorHandler, which gets the channel, a
				// service name and an operation text.
				throw ErrorHandler.CreateFromSystemException((ICommunicationObject)client, "Identity Provider", "CreateArtifact failed", null, e);
			}
		}
		/// <summary>
		/// Requests 'number' artifacts in one call. It follows the same flow as CreateArtifact but
		/// uses the IArtifactService2 contract.
		/// </summary>
		public static string[] CreateArtifacts(string identityKey, int number)
		{
			if (FeatureControl.HasFeature(ConfigurationManager.SystemDomain, "System_UseRestIpService"))
			{
				var artifactSevice = new RestArtifactService(new Uri(ToBaseAddress(identityKey)));
				return artifactSevice.CreateArtifacts(new CreateArtifactsRequest { IdentityKey = identityKey, Number = number }).Artifacts;
			}
			IArtifactService2 client = new IntranetChannelFactoryManager().CreateChannel<IArtifactService2>(new EndpointAddress(ToAddress(identityKey)), null);
			try
			{
				var request = new CreateArtifactsRequest
				{
					IdentityKey = identityKey,
					DomainId = string.Empty,
					Number = number
				};
				var response = client.CreateArtifacts(request);
				((ICommunicationObject)client).Close();
				return response.Artifacts;
			}
			catch (FaultException<ArtifactServiceFault> fe)
			{
				((ICommunicationObject)client).Close();
				throw new CommonException<ArtifactClient>(fe.Message, fe.Detail.ErrorId, fe.Detail.CorrelationId);
			}
			catch (Exception e)
			{
				throw ErrorHandler.CreateFromSystemException((ICommunicationObject)client, "Identity Provider", "CreateArtifact failed", null, e);
			}
		}
		/// <summary>
		/// Works like CreateArtifacts, adding a lifetime in milliseconds that is passed through
		/// unchanged. It uses the IArtifactService3 contract.
		/// </summary>
		public static string[] CreateShortLivedArtifacts(string identityKey, int number, int timespanMilliseconds)
		{
			if (FeatureControl.HasFeature(ConfigurationManager.SystemDomain, "System_UseRestIpService"))
			{
				var artifactSevice = new RestArtifactService(new Uri(ToBaseAddress(identityKey)));
				return artifactSevice.CreateShortLivedArtifacts(new CreateShortLivedArtifactsRequest { IdentityKey = identityKey, Number = number, TimespanMilliseconds = timespanMilliseconds }).Artifacts;
			}
			IArtifactService3 client = new IntranetChannelFactoryManager().CreateChannel<IArtifactService3>(new EndpointAddress(ToAddress(identityKey)), null);
			try
			{
				var request = new CreateShortLivedArtifactsRequest
				{
					IdentityKey = identityKey,
					DomainId = string.Empty,
					Number = number,
					TimespanMilliseconds = timespanMilliseconds
				};
				var response = client.CreateShortLivedArtifacts(request);
				((ICommunicationObject)client).Close();
				return response.Artifacts;
			}
			catch (FaultException<ArtifactServiceFault> fe)
			{
				((ICommunicationObject)client).Close();
				throw new CommonException<ArtifactClient>(fe.Message, fe.Detail.ErrorId, fe.Detail.CorrelationId);
			}
			catch (Exception e)
			{
				throw ErrorHandler.CreateFromSystemException((ICommunicationObject)client, "Identity Provider", "CreateArtifact failed", null, e);
			}
		}
		/// <summary>
		/// The service address is derived from the artifact itself, the same way it is derived from
		/// identity keys in the creating calls.
		/// </summary>
		public static Token ResolveArtifact(string artifact)
		{
			if (FeatureControl.HasFeature(ConfigurationManager.SystemDomain, "System_UseRestIpService"))
			{
				var artifactSevice = new RestArtifactService(new Uri(ToBaseAddress(artifact)));
				return artifactSevice.ResolveArtifact(new ResolveArtifactRequest { Artifact = artifact }).Token;
			}
			string address = ToAddress(artifact);
			IArtifactService client = new IntranetChannelFactoryManager().CreateChannel<IArtifactService>(new EndpointAddress(address), null);
			try
			{
				var request = new ResolveArtifactRequest
				{
					Artifact = artifact,
					DomainId = string.Empty
				};
				var response = client.ResolveArtifact(request);
				((ICommunicationObject)client).Close();
				return response.Token;
			}
			catch (FaultException<ArtifactServiceFault> fe)
			{
				((ICommunicationObject)client).Close();
				throw new CommonException<ArtifactClient>(fe.Message, fe.Detail.ErrorId, fe.Detail.CorrelationId);
			}
			catch (Exception e)
			{
				throw ErrorHandler.CreateFromSystemException((ICommunicationObject)client, "Identity Provider", "ResolveArtifact failed", null, e);
			}
		}
	}
}
