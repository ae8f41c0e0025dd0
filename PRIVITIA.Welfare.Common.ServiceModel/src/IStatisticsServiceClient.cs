/*
 * Client contract for statistics: callers can query HasStatisticsService, and StoreStatistics
 * sends an identity key with a string-to-string map of user details.
 */
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public interface IStatisticsServiceClient
    {
        bool HasStatisticsService();
        void StoreStatistics(string identityKey, Dictionary<string,string> userInfo);
    }
}
