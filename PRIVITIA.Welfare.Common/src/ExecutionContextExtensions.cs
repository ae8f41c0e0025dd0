/*
 * Reads the application session id from an execution context's properties.
 */
namespace PRIVITIA.Welfare.Common
{
    public static class ExecutionContextExtensions
    {
        public static string GetApplicationSessionId(this IExecutionContext context)
        {
            string applicationSessionId;
            // A missing property gives an empty string, not null.
            if (!context.Properties.TryGetValue("ApplicationSessionId", out applicationSessionId))
            {
                applicationSessionId = "";
            }
            return applicationSessionId;
        }
    }
}
