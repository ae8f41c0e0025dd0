/*
 * WCF dispatch inspector that requires an ArtifactData header on each incoming request and turns
 * it into an ExecutionContext through a delegate given at construction. When built with the
 * two-argument delegate, it also passes the optional AuthorizationContext header, which is null
 * when absent. The resulting context sets the thread's culture and UI culture, is attached to the
 * operation as a CurrentOperation extension, and is published through ExecutionContextLocator.
 * Replies pass through untouched.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using PRIVITIA.Welfare.Common.ServiceModel.V2.ServiceContracts;
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	public class AuthenticatedHeaderInspector : IDispatchMessageInspector
	{
		/// <summary>
		/// Each constructor sets one of these two delegates. AfterReceiveRequest tests the second
		/// one to decide which to call.
		/// </summary>
		private readonly CreateExecutionContext _createExecutionContext;
		private readonly CreateExecutionContextWithAuthorizationContext _createExecutionContextWithAuthorizationContext;
		public AuthenticatedHeaderInspector(
			CreateExecutionContext createExecutionContext)
		{
			_createExecutionContext = createExecutionContext;
		}
		public AuthenticatedHeaderInspector(
			CreateExecutionContextWithAuthorizationContext createExecutionContextWithAuthorizationContext)
		{
			_createExecutionContextWithAuthorizationContext = createExecutionContextWithAuthorizationContext;
		}
		public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
		{
			// The header's XML name and namespace are taken from the ArtifactData type's CLR name
			// and namespace.
			var headerData = typeof(ArtifactData);
			int index = request.Headers.FindHeader(headerData.Name, headerData.Namespace);
			if (index == -1)
			{
				throw new System.ApplicationException("Missing artifact header");
			}
			// A header that is present but deserializes to null is rejected the same way as a
			// missing one.
			var artifactDataHeader = request.Headers.GetHeader<ArtifactData>(index);
			if (artifactDataHeader == null)
			{
				throw new System.ApplicationException("Missing artifact header");
			}
			ExecutionContext executionContext;
			if (_createExecutionContextWithAuthorizationContext != null)
			{
				string authorizationContext = null;
				// This name and namespace match the AuthorizationContext header declared on
				// AuthenticatedMessage.
				index = request.Headers.FindHeader("AuthorizationContext", "PRIVITIA.Welfare.Common.ServiceModel.Security");
				if (index != -1)
				{
					authorizationContext = request.Headers.GetHeader<string>(index);
				}
				executionContext = _createExecutionContextWithAuthorizationContext.Invoke(artifactDataHeader, authorizationContext);
			}
			else
			{
				executionContext = _createExecutionContext.Invoke(artifactDataHeader);
			}
			CurrentOperation extension = new CurrentOperation(executionContext);
			// The cultures come from the created context and are set before the operation body
			// runs.
			System.Threading.Thread.CurrentThread.CurrentCulture = executionContext.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = executionContext.CurrentUICulture;
			OperationContext.Current.Extensions.Add(extension);
			ExecutionContextLocator.ExecutionContext = executionContext;
			// Returns null because BeforeSendReply uses no correlation state.
			return null;
		}
		public void BeforeSendReply(ref Message reply, object correlationState)
		{
		}
		public delegate ExecutionContext CreateExecutionContext(
			ArtifactData artifactData);
		public delegate ExecutionContext CreateExecutionContextWithAuthorizationContext(
			ArtifactData artifactData,
			string authorizationContext);
	}
}
