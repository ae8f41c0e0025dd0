/*
 * Factory contract that builds authenticated request messages of a type the caller chooses.
 */
namespace PRIVITIA.Welfare.Common.ServiceModel.Security
{
    public interface IAuthenticatedMessageFactory
    {
        /// <summary>
        /// The constraints let the factory construct T itself and fill its
        /// IAuthenticatedMessageHost members; authorizationContext defaults to null.
        /// </summary>
        T CreateMessage<T>(string authorizationContext = null)
            where T : IAuthenticatedMessageHost, new();
    }
}
