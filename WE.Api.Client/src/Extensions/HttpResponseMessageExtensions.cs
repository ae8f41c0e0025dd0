/*
 * Converts an error response into an ApiFault. Content that is not exactly "application/json",
 * including a missing content type, gives a fault built from the status code and reason phrase.
 * JSON content is deserialized, falling back to that same fault when the result is null or its
 * Status differs from the real HTTP status.
 */
using System.Net.Http;
using System.Threading.Tasks;
using WE.Api.Models.V1.Faults;

namespace WE.Api.Client.Extensions
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task<ApiFault> ReadAsApiFaultAsync(this HttpResponseMessage response)
        {
            if (response.Content.Headers.ContentType?.MediaType != "application/json")
            {
                return new ApiFault(response.StatusCode, response.ReasonPhrase);
            }

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            var apiFault = Helpers.JsonHelper.FromJson<ApiFault>(content);

            if (apiFault == null || (int)response.StatusCode != apiFault.Status)
            {
                apiFault = new ApiFault(response.StatusCode, response.ReasonPhrase);
            }

            return apiFault;
        }
    }
}
