/*
 * Creates IWebClients on System.Net.WebClient.
 */
using System.Net;

namespace PRIVITIA.Welfare.Common.Net
{
    public class WebClientFactory : IWebClientFactory
    {
        public IWebClient CreateWebClient()
        {
            // Each call returns a new client; WebClientImpl adds no members, so WebClient's own
            // members implement IWebClient.
            return new WebClientImpl();
        }

        private class WebClientImpl : WebClient, IWebClient
        {
        }
    }
}
