/*
 * Two token sources: one needs no input, and the generic one takes a caller-supplied context of
 * type T.
 */
namespace WE.Api.Client.Providers.AccessToken
{
    public interface IAccessTokenProvider
    {
        string Get();
    }

    public interface IAccessTokenProvider<T>
    {
        string Get(T context);
    }
}
