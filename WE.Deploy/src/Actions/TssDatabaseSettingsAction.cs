/*
 * Tells TSS where a database is: the database's configuration object in the domain's TSS security
 * domain (<identifier>.Konfiguration) gets the settings the classic system ini files carry
 * ([Databas] SERVERNAMN, DBUSER, PASSWORD, OWNER, DBTYP, SERVER and [SQLServer] DBNAME) and the
 * installation user ([Installation] USER, PASSWORD). The TSS server and security domain are the
 * domain's PCC.Ciceron.SecurityServer (host:port) and PCC.Ciceron.SecurityDomain; the write is
 * made as the TSS administrator given.
 */
using PRIVITIA.Welfare.Common.Data.Configuration;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    public class TssDatabaseSettingsAction
    {
        private const string DatabaseType = "SqlServer";

        private readonly string _databaseIdentifier;
        private readonly DatabaseInstallContext _context;

        public TssDatabaseSettingsAction(string databaseIdentifier, DatabaseInstallContext context)
        {
            _databaseIdentifier = databaseIdentifier;
            _context = context;
        }

        public void WriteSettings(DatabaseConfiguration dataSource, string tssAdmin, string tssPassword, string installationUser, string installationPassword)
        {
            var reader = _context.DeployContext.ConfigurationManager.GetReader(_context.Domain.DomainId);
            if (!reader.TryGetString("PCC.Ciceron.SecurityServer", out var securityServer)
                || !reader.TryGetString("PCC.Ciceron.SecurityDomain", out var securityDomain))
            {
                throw new DeployConfigException("No TSS security server configured for domain " + _context.Domain.DomainId);
            }

            var server = securityServer.Split(':');
            using (var tss = new SecurityService(server[0], int.Parse(server[1]), securityDomain))
            {
                tss.Connect(tssAdmin, tssPassword);
                tss.ActivateRole("SysRole");

                using (var settings = TssAction.CreateOrOpenObject(tss, _databaseIdentifier + ".Konfiguration", SecurityObjectType.Service, OpenAttribute.Update))
                {
                    Write(settings, "Databas", "SERVERNAMN", dataSource.DataSource);
                    Write(settings, "Databas", "DBUSER", dataSource.UserId);
                    Write(settings, "Databas", "PASSWORD", dataSource.UserPassword);
                    Write(settings, "Databas", "OWNER", dataSource.TableOwner);
                    Write(settings, "Databas", "DBTYP", DatabaseType);
                    Write(settings, "Databas", "SERVER", DatabaseType);
                    Write(settings, "SQLServer", "DBNAME", dataSource.InitialCatalog);
                    Write(settings, "Installation", "USER", installationUser);
                    Write(settings, "Installation", "PASSWORD", installationPassword);
                }
            }

            _context.DeployContext.Log?.ReportInformation("Wrote database settings of " + _databaseIdentifier + " to TSS domain " + securityDomain);
        }

        private static void Write(ISecurityObject settings, string section, string key, string value)
        {
            if (!settings.Write(section, key, value ?? string.Empty, WriteAttribute.Global))
            {
                throw new DeployPackageException($"TSS refused to write {section}/{key} of {settings}");
            }
        }
    }
}
