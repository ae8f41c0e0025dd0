/*
 * Bundles the services a deployment run uses (logging, repositories, configuration parser, script
 * import engine, OS access) into one object. The constructors set and null-check only the
 * execution context, configuration manager and OS. The shorter constructors supply a new Os and
 * the shared ConfigurationManager.Instance. The other service properties stay null until they are
 * assigned. AuditLog and EnvironmentDomains are recomputed on each read from the current
 * configuration manager and repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Log;
using PRIVITIA.Welfare.Common.OS;
using WE.Deploy.DAL;

namespace WE.Deploy.Entities;

public class DeployContext
{
    private readonly IExecutionContext _executionContext;

    /// <summary>
    /// Static, so turning it on disables auditing for every DeployContext in the process, not just
    /// this one.
    /// </summary>
    public static bool AuditLogDisabled { get; set; }

    public bool SkipTemporalTables { set; get; }
    public ISysLogBase Log { set; get; }
    public IEnvironmentConfigRepository EnvironmentConfigRepository { get; set; }
    public IPackageRepository PackageRepository { set; get; }
    public IInstallationConfigParser InstallationConfigParser { get; set; }

    public IOs Os { get; set; }

    public IAuditLog AuditLog
    {
        // Builds a new log object on every read. It returns a NullAuditLog when auditing is
        // disabled or when the configuration manager has not been initialized yet.
        get
        {
            if (AuditLogDisabled || !ConfigurationManager.IsInitialized)
            {
                return new NullAuditLog();
            }

            return new AuditLog(_executionContext);
        }
    }

    public IConfigurationManager ConfigurationManager { get; set; }

    public IImpScriptImportEngine ImpScriptImportEngine { get; set; }

    public List<IConfigurationDomain> EnvironmentDomains
    {
        // Keeps only domains whose DomainId is listed in MetaDomains. An empty MetaDomains means
        // no filtering, so every domain is returned. A fresh list is built on each read, and it
        // throws if EnvironmentConfigRepository was never assigned.
        get
        {
            var environmentConfigDomains = new List<IConfigurationDomain>();
            environmentConfigDomains.AddRange(EnvironmentConfigRepository.MetaDomains.Any()
                ? ConfigurationManager.ListDomains().Where(configurationDomain =>
                    EnvironmentConfigRepository.MetaDomains.Contains(configurationDomain.DomainId))
                : ConfigurationManager.ListDomains());
            return environmentConfigDomains;
        }
    }

    public DeployContext(IExecutionContext context)
        : this(context, new Os())
    {
    }

    public DeployContext(IExecutionContext context, IOs os)
        : this(context, PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Instance, os)
    {
    }

    public DeployContext(IExecutionContext context, IConfigurationManager configurationManager, IOs os)
    {
        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        if (configurationManager == null)
        {
            throw new ArgumentNullException(nameof(configurationManager));
        }

        if (os == null)
        {
            throw new ArgumentNullException(nameof(os));
        }

        _executionContext = context;
        ConfigurationManager = configurationManager;
        Os = os;
    }
}
