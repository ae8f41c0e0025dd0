/*
 * Reads caller headers on each incoming request and sets up the per-call user context. The
 * required ArtifactData header and the optional AuthorizationContext and ExternalDomain headers go
 * to the injected CreateExecutionContext delegate. The resulting context sets the thread's culture
 * and UI culture, is added to the operation context as a CurrentOperation extension, and is stored
 * in ExecutionContextLocator. A missing artifact header aborts the call with an exception, and
 * replies pass through untouched.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	#region Using Directives

	using System;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Dispatcher;
	#endregion

	public class ExternalDomainHeaderInspector : IDispatchMessageInspector
	{
		#region Fields

		private readonly CreateExecutionContext _createExecutionContext;

		#endregion

		#region Constructor

		public ExternalDomainHeaderInspector(
			CreateExecutionContext createExecutionContext)
		{
			_createExecutionContext = createExecutionContext;
		}

		#endregion

		#region IDispatchMessageInspector Members

		/// <summary>
		/// Lets the host decide how the headers become an ExecutionContext; the two strings are
		/// null when their headers are absent.
		/// </summary>
		public delegate ExecutionContext CreateExecutionContext(
			ArtifactData artifactData,
			string authorizationContext,
			string externalDomainId);

		public object AfterReceiveRequest(
			ref Message request,
			IClientChannel channel,
			System.ServiceModel.InstanceContext instanceContext)
		{
			// The header is looked up by the CLR type's name and namespace, which match the header
			// name and namespace that ExternalDomainRequest writes for ArtifactData.
			int headerIndex =
				request.Headers.FindHeader(typeof(ArtifactData).Name,
					typeof(ArtifactData).Namespace);

			if (headerIndex == -1)
			{
				throw new ApplicationException("Missing artifact header");
			}

			ArtifactData artifactData =
				request.Headers.GetHeader<ArtifactData>(headerIndex);

			if (artifactData == null)
			{
				throw new ApplicationException("Missing artifact header");
			}

			string authorizationContextHeaderValue = null;

			// If there is no authorization context, no biggie.
			headerIndex =
				request.Headers.FindHeader("AuthorizationContext", "PRIVITIA.Welfare.Common.ServiceModel.Security");

			if (headerIndex != -1)
			{
				authorizationContextHeaderValue =
					request.Headers.GetHeader<string>(headerIndex);
			}

			string externalDomainIdHeaderValue = null;

			headerIndex =
				request.Headers.FindHeader("ExternalDomain", "PRIVITIA.Welfare.Common.ServiceModel.Security");

			if (headerIndex != -1)
			{
				externalDomainIdHeaderValue =
					request.Headers.GetHeader<string>(headerIndex);
			}

			ExecutionContext context =
				_createExecutionContext(
					artifactData,
					authorizationContextHeaderValue,
					externalDomainIdHeaderValue);

			CurrentOperation currentOperation = new CurrentOperation(context);

			// Culture is set before the operation runs, so formatting and resource lookups in the
			// service follow the caller's context.
			System.Threading.Thread.CurrentThread.CurrentCulture = context.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentUICulture = context.CurrentUICulture;

			System.ServiceModel.OperationContext.Current.Extensions.Add(
				currentOperation);

			ExecutionContextLocator.ExecutionContext = context;

			return null;
		}

		public void BeforeSendReply(
			ref Message reply,
			object correlationState)
		{
		}

		#endregion
	}
}
