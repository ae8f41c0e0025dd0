/*
 * A single method returns the complete API Uri as a System.Uri.
 */
using System;

namespace WE.Api.Client.UriManagement
{
    public interface IApiClientUri
    {
        Uri GetCompleteApiUri();
    }
}
