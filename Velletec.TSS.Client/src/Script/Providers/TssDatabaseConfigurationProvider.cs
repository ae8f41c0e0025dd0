/*
 * Looks up the database configuration registered under the fixed identifier for a domain. It
 * checks that data source, user id and password are all set before returning it.
 */
using System;
using System.Threading.Tasks;
using Velletec.Database.Abstractions;

namespace Velletec.TSS.Client.Script.Providers
{
    public class TssDatabaseConfigurationProvider : ITssDatabaseConfigurationProvider
    {
        private const string TssDatabaseIdentifier = "TSS";

        private readonly IDatabaseManagement _databaseManagement;

        public TssDatabaseConfigurationProvider(IDatabaseManagement databaseManagement)
        {
            _databaseManagement = databaseManagement ?? throw new ArgumentNullException(nameof(databaseManagement));
        }

        public async Task<IDatabaseConfiguration> GetTssDatabaseConfigurationAsync(string domain)
        {
            // A null or empty domain is replaced by "*", which is then passed to the lookup and
            // shown in the error message.
            if (string.IsNullOrEmpty(domain))
                domain = "*";

            var (success, configuration) = await _databaseManagement
                .TryGetDatabaseConfigurationAsync(TssDatabaseIdentifier, domain)
                .ConfigureAwait(false);

            // A missing configuration gives InvalidOperationException. A found one with an empty
            // data source, user id or password gives ArgumentException naming that property,
            // checked in that order.
            if (!success)
                throw new InvalidOperationException("No database configuration found for TSS database identifier on domain '" + domain + "'.");

            if (string.IsNullOrEmpty(configuration.DataSource))
                throw new ArgumentException("The sql source cannot be null or empty.", nameof(configuration.DataSource));

            if (string.IsNullOrEmpty(configuration.ApplicationUserId))
                throw new ArgumentException("The sql username cannot be null or empty.", nameof(configuration.ApplicationUserId));

            if (string.IsNullOrEmpty(configuration.ApplicationUserPassword))
                throw new ArgumentException("The sql password cannot be null or empty.", nameof(configuration.ApplicationUserPassword));

            return configuration;
        }
    }
}
