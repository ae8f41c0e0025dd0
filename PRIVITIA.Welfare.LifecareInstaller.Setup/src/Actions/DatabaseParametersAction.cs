/*
 * For every domain where the subsystem is enabled on this server, Run builds a map of connection
 * values and hands it to a new DbApi instance, which writes it under a section of its own for that
 * domain. Domains is recomputed on each read, so ShouldBeAdded and Run each query the installation
 * parameters separately. Run copies the list with ToList before looping. The TSS credentials are
 * fetched once for all domains. The connect string, login and password are fetched again for each
 * domain.
 */
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Writes the database API parameters (dbapi.ini in the server directory, and TSS) of a subsystem for each
    /// domain it is enabled in: the product name, database, server and table owner, plus the subsystem's extras.
    /// </summary>
    public class DatabaseParametersAction : BaseAction, IAction
    {
        private readonly InstallContext _installContext;
        private readonly SubSystem _subSystem;
        private readonly string _product;
        private readonly string _section;
        private readonly IDictionary<string, string> _extraParameters;

        public DatabaseParametersAction(InstallContext installContext, SubSystem subSystem, string product, string section, IDictionary<string, string> extraParameters = null)
            : base(installContext)
        {
            _installContext = installContext;
            _subSystem = subSystem;
            _product = product;
            _section = section;
            // A null map becomes an empty one, so Run can loop over it without a null check.
            _extraParameters = extraParameters ?? new Dictionary<string, string>();
        }

        public string Description => $"Writing {_product} database parameters";

        public bool ShouldBeAdded() => Domains.Any();

        /// <summary>
        /// Filtered anew on every read and never cached. A domain counts only if it is enabled for
        /// this subsystem on the server this installer runs on.
        /// </summary>
        private IEnumerable<string> Domains => InstallationParameters.DomainNames.Where(d => InstallationParameters.IsEnabledDomain(d, _subSystem, InstallationParameters.GetThisServer()));

        protected override void Run()
        {
            var tssCredentials = _installContext.GetAdminCredentials().TssCredentials;
            foreach (var domain in Domains.ToList())
            {
                _installContext.GetDatabaseParameters(domain, _subSystem, out var connect, out var login, out var password);

                // Missing Database or TableOwner values fall back to empty strings instead of
                // failing.
                var parameters = new Dictionary<string, string>
                {
                    { "APPNAME", _product },
                    { "DATABASE", InstallationParameters.GetDomainValue(domain, _subSystem, "Database", "") },
                    { "SERVER", connect },
                    { "TABLEOWNER", InstallationParameters.GetDomainValue(domain, _subSystem, "TableOwner", "") }
                };
                // Extras are applied last through the indexer. An extra key such as SERVER
                // therefore replaces the built-in value, where Add would throw on the duplicate.
                foreach (var extra in _extraParameters)
                {
                    parameters[extra.Key] = extra.Value;
                }

                // The given section is joined to the domain's TSS form, so each domain gets its
                // own section and one domain's values do not overwrite another's.
                var section = _section + BaseSystemInstaller.GetTssDomainUppercaseWithAtCharacter(domain);
                Log.TraceMsg(LogEventType.Information, "Writing database parameters of {0} for {1}", _product, domain);
                // Each DbApi carries that domain's license, login and password. The TSS server is
                // an empty string when the parameter is absent.
                new DbApi(InstallContext.InstallId, InstallContext.GetLicenseForDomain(domain), InstallationParameters.GetValue("TssServer", ""), domain,
                          tssCredentials.User, tssCredentials.Password, _product, login, password, InstallContext.ServerDirectory, section, InstallContext.InstallLogDirectory)
                    .AddValues(parameters);
            }
        }
    }
}
