/*
 * Converts unsuccessful HTTP responses into exceptions after the inner handlers have run. The
 * response is read as an ApiFault and passed to an exception factory, and the resulting exception
 * is thrown. The failed response is disposed before the exception propagates. Successful responses
 * pass through untouched.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Interfaces;
using WE.Api.Client.Extensions;
using WE.Api.Common.Exceptions;
using WE.Api.Models.V1.Faults;

namespace WE.Api.Client.Handlers
{
	public class ApiFaultHandler : DelegatingHandler
	{
		private readonly Func<ApiFault, Exception> _exceptionFactory;

		public ApiFaultHandler(Func<ApiFault, Exception> exceptionFactory = null)
		{
			// With no factory supplied, faults become ApiFaultException through the overridable
			// CreateException.
			_exceptionFactory = exceptionFactory ?? this.CreateException;
		}

		public ApiFaultHandler(IFactory<Exception, ApiFault> exceptionFactory)
		{
			if (exceptionFactory == null)
			{
				throw new ArgumentNullException(nameof(exceptionFactory));
			}

			_exceptionFactory = exceptionFactory.Create;
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
			try
			{
				await this.EnsureSuccessStatusCodeAsync(response).ConfigureAwait(false);
			}
			catch
			{
				// The caller never receives this response, so it is disposed here before the
				// exception is rethrown.
				response.Dispose();
				throw;
			}
			return response;
		}

		protected virtual Exception CreateException(ApiFault apiFault)
		{
			return new ApiFaultException(apiFault);
		}
			
		protected virtual async Task EnsureSuccessStatusCodeAsync(HttpResponseMessage response)
		{
			if (this.IsSuccessStatusCode(response))
			{
				return;
			}
				
			var fault = await response.ReadAsApiFaultAsync().ConfigureAwait(false);
			// If the factory returns null, the default exception is used instead. This guarantees
			// that an exception object is always thrown.
			throw _exceptionFactory(fault) ?? this.CreateException(fault);
		}

		/// <summary>
		/// Override this to treat other status codes as successful, so they skip fault parsing.
		/// </summary>
		protected virtual bool IsSuccessStatusCode(HttpResponseMessage response)
			=> response.IsSuccessStatusCode;
	}
}
