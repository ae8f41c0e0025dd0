/*
 * Returns an empty string as the access token on every call.
 */
namespace WE.Api.Client.Providers.AccessToken
{
	public class EmptyAccessTokenProvider : IAccessTokenProvider
	{
		public string Get()
			=> string.Empty;
	}
}
