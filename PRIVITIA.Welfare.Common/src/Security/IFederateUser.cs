/*
 * Takes query-string pairs, returns success as a bool and fills user properties through an out
 * dictionary.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    using System.Collections.Generic;

    public interface IFederateUser
    {
        bool FederateUser(Dictionary<string, string> queryString, out Dictionary<string, string> userProperties);
    }
}
