/*
 * Contract for calling an operational web service described by an OperationalWsConfig. Install
 * runs it, optionally for one domain, with database source and admin credentials and a force flag.
 * PerformDiagnostics runs it in a named mode, and both calls return an OperationalWsResult.
 */
using System.ServiceModel;
using System.Security.AccessControl;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using WE.Deploy.Entities;
using PRIVITIA.Welfare.Common.Web.Services;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.Data;
using PRIVITIA.Welfare.Common.TSS;
using Version = System.Version;
using System;
using DatabaseSourceAndAdminCredentials = PRIVITIA.Welfare.Common.Data.Configuration.DatabaseSourceAndAdminCredentials;

namespace WE.Deploy.Gateways
{
    public interface IOperationalWsGateway
    {
        /// <summary>
        /// domainId and the credentials default to null, and force defaults to false.
        /// </summary>
        OperationalWsResult Install(
            OperationalWsConfig operationalWsConfig,
            string domainId = null,
            DatabaseSourceAndAdminCredentials databaseSourceAndAdminCredentials = null,
            bool force = false);

        OperationalWsResult PerformDiagnostics(
            OperationalWsConfig operationalWsConfig,
            string mode,
            string domainId = null);
    }
}
