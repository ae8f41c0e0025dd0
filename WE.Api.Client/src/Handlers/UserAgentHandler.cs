/*
 * Replaces any User-Agent header on every request with one fixed value.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace WE.Api.Client.Handlers
{
	public class UserAgentHandler : DelegatingHandler
	{
		private readonly string _userAgent;

		public UserAgentHandler(string userAgent)
		{
			_userAgent = userAgent;
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// The header collection appends values, so it is cleared first. Otherwise the
			// configured agent would be added after existing products.
			request.Headers.UserAgent.Clear();
			request.Headers.Add("User-Agent", _userAgent);
			return base.SendAsync(request, cancellationToken);
		}
	}
}
