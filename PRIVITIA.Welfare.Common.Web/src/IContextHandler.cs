/*
 * Processes the requests a self-hosted HttpListener accepts: Completed gets each accepted context,
 * Stop is called when the listener stops.
 */
namespace PRIVITIA.Welfare.Common.Web
{
    public interface IContextHandler
    {
        void Completed(System.Net.HttpListenerContext context);
        void Stop();
    }
}
