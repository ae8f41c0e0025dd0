namespace PRIVITIA.Welfare.Common.Web
{
    // This interface has been added to allow certain requests to be handled early in the ASP.NET pipeline, and to use a
    // ContextHandler rather than a separate HTTP Module. (Dynamic modules setting an empty module in the
    // requestNotification="EndRequest" priority="LOW" event stops perfromance counters from working, and this would be
    // more efficient anyway).
    // Use this interface when you need to use the response data. (The default IContextHandler interface only returns exception details in Completed)
    // Unfortunately, this cannot be added to the original interface as it will create a build dependency issue.
    public interface IContextHandler2 : IContextHandler
    {
        void Completed2(IHttpContext context);
    }
}
