/*
 * Tags outgoing requests with an X-API-Domain header that holds the current domain id from an
 * execution context. A header the caller has already set is left alone. The two handlers differ
 * only in how they get the context: DomainHandler asks an ambient provider, while
 * RequestMessageDomainHandler passes the request to its provider.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using PRIVITIA.Welfare.Common.Interfaces;
using WE.Api.Client.Providers;

namespace WE.Api.Client.Handlers
{
	public class DomainHandler : DelegatingHandler
	{
		private readonly IProvider<PRIVITIA.Welfare.Common.IExecutionContext> _contextProvider;

		public DomainHandler()
			: this(new ExecutionContextProvider())
		{ }

		public DomainHandler(IProvider<PRIVITIA.Welfare.Common.IExecutionContext> contextProvider)
		{
			_contextProvider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// A caller can target a different domain by setting this header before sending.
			if (!request.Headers.Contains("X-API-Domain"))
			{
				var context = _contextProvider.Get();
				// With no context, the request is sent without a domain header.
				if (context != null)
				{
					// CurrentDomain is dereferenced directly, so any non-null context must carry a
					// domain.
					request.Headers.Add("X-API-Domain", context.CurrentDomain.DomainId);
				}
			}
			return base.SendAsync(request, cancellationToken);
		}
	}

	/// <summary>
	/// Use this handler when the execution context must be derived from the request itself rather
	/// than from ambient state.
	/// </summary>
	public class RequestMessageDomainHandler : DelegatingHandler
	{
		private readonly IProvider<PRIVITIA.Welfare.Common.IExecutionContext, HttpRequestMessage> _contextProvider;

		public RequestMessageDomainHandler()
			: this(new RequestExecutionContextProvider())
		{ }

		public RequestMessageDomainHandler(IProvider<PRIVITIA.Welfare.Common.IExecutionContext, HttpRequestMessage> contextProvider)
		{
			_contextProvider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			if (!request.Headers.Contains("X-API-Domain"))
			{
				var context = _contextProvider.Get(request);
				if (context != null)
				{
					request.Headers.Add("X-API-Domain", context.CurrentDomain.DomainId);
				}
			}
			return await base.SendAsync(request, cancellationToken);
		}
	}
}
