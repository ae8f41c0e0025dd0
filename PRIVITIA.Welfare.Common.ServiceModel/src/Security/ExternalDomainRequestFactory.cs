/*
 * Builds external-domain requests. The authenticated message factory creates the message first,
 * and the authorization context and external domain id are then copied onto it only when they hold
 * text.
 */
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
	public class ExternalDomainRequestFactory
	{
		#region Fields

		private readonly AuthenticatedMessageFactory _authenticatedMessageFactory;

		#endregion

		#region Constructor

		public ExternalDomainRequestFactory(
			IExecutionContext executionContext)
		{
			_authenticatedMessageFactory = new AuthenticatedMessageFactory(executionContext);
		}

		#endregion

		/// <summary>
		/// A null, empty or whitespace argument leaves whatever the message factory set for that
		/// header unchanged.
		/// </summary>
		public T CreateRequest<T>(
			string authorizationContext,
			string externalDomainId)
			where T : ExternalDomainRequest, new()
		{
			T externalDomainRequest = _authenticatedMessageFactory.CreateMessage<T>();

			if (!string.IsNullOrWhiteSpace(authorizationContext))
			{
				externalDomainRequest.AuthorizationContext = authorizationContext;
			}

			if (!string.IsNullOrWhiteSpace(externalDomainId))
			{
				externalDomainRequest.ExternalDomainId = externalDomainId;
			}

			return externalDomainRequest;
		}
	}
}
