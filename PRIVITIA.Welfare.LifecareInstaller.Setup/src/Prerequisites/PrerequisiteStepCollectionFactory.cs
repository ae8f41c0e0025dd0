/*
 * Builds the ordered list of prerequisite steps for an installation from its context, its
 * parameters and the record of a previous installation. Steps run in the order they are added, so
 * disk space is checked first and the database and message-broker checks come last. A null context
 * gives the broad set of steps that need no parameters, while a context narrows some checks by
 * server role, subsystem and country. Database checks are added once for the global "*" settings
 * and again for each domain that manages its own SQL Server database.
 */
using System;
using PRIVITIA.Welfare.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Extensions;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public static class PrerequisiteStepCollectionFactory
    {
        public static PrerequisiteStepCollection Create(IInstallContext installContext, IDriveInfoHelper driveInfoHelper = null)
        {
            var parameters = installContext?.InstallationParameters;
            var installationDirectories = installContext?.InstallationDirectories;

            // When the context supplies no directories, the path recorded in the registry by a
            // previous installation is used instead, so the disk-space step still receives
            // directories.
            var registry = new InstallerRegistry(new Registry());
            var previousInstallationInfo = PreviousInstallationHelper.GetPreviousInstallationInformation(registry);
            if (installationDirectories == null && !string.IsNullOrWhiteSpace(previousInstallationInfo.InstallationPath))
            {
                installationDirectories = new InstallationDirectories(previousInstallationInfo.InstallationPath);
            }

            var result = new PrerequisiteStepCollection
            {
                new DiskSpacePrerequisiteStep(previousInstallationInfo, installationDirectories, driveInfoHelper ?? new DriveInfoHelper())
            };

            // Country falls back to empty, so the comparisons with "se" and "fi" below are false
            // instead of throwing when there is no context.
            var country = installContext?.GetCountry() ?? string.Empty;

            // The regional and certificate steps need parameters, and the regional step is added
            // only for country "se".
            if (parameters != null)
            {
                if (country.Equals("se", StringComparison.InvariantCultureIgnoreCase))
                {
                    result.Add(new RegionalPrerequisiteStep(country));
                }

                result.Add(new CertificatePrerequisiteStep(parameters));
            }

            // A null context adds the preinstall check unconditionally; otherwise at least one
            // Lifecare subsystem must be present in the parameters.
            if (installContext == null || InstallationParametersUtil.HasAnyLifecareSubSystem(parameters))
            {
                result.Add(new PreInstallPrerequisiteStep());
            }

            // True when AllowWindows2016 parses as true or the country is "fi". With no parameters
            // the null-conditional gives null, which is not equal to true.
            var allowWindows2016 = parameters?.GetValue("AllowWindows2016", "").IsBool(true) == true || country.Equals("fi", StringComparison.InvariantCultureIgnoreCase);
            result.Add(new WindowsVersionPrerequisiteStep(allowWindows2016));
            
            result.Add(new DotNetVersionPrerequisiteStep());

            // Three runtime versions are checked, each with its own severity: the 8.0.21 step
            // fails as a Warning and the other two fail as Invalid.
            if (parameters == null || InstallationParametersUtil.HasRoles(parameters, ServerRole.CoreServer) ||
                                      InstallationParametersUtil.HasRoles(parameters, ServerRole.EsocialServer) ||
                                      InstallationParametersUtil.HasRoles(parameters, ServerRole.CluBrevService) ||
                                      InstallationParametersUtil.HasRoles(parameters, ServerRole.EdiClient) ||
                                      InstallationParametersUtil.HasRoles(parameters, ServerRole.Pub1177GwServer))
            {
                result.Add(new DotNetCoreVersionPrerequisiteStep("8.0.7",PrerequisiteStepStatus.Invalid));
                result.Add(new DotNetCoreVersionPrerequisiteStep("8.0.21", PrerequisiteStepStatus.Warning));
                result.Add(new DotNetCoreVersionPrerequisiteStep("10.0.0",PrerequisiteStepStatus.Invalid));
            }

            result.Add(new VcRedistributablePrerequisiteStep(installContext));

            if (parameters == null || InstallationParametersUtil.HasRoles(parameters, ServerRole.CoreServer) || 
                InstallationParametersUtil.HasRoles(parameters, ServerRole.EsocialServer))
            {
                result.Add(new MicrosoftOleDbPrerequisiteStep());
            }

            var windowsFeatures = new WindowsFeaturesPrerequisiteStep();
            result.Add(windowsFeatures);

            result.Add(new IisPrerequisiteStep());
            result.Add(new MemoryCachePrerequisiteStep());

            // && binds tighter than ||, so the step is added when there are no parameters, or when
            // the server has the Esocial role and the WelfareEsocial subsystem is enabled.
            if (parameters == null || InstallationParametersUtil.HasRoles(parameters, ServerRole.EsocialServer) &&
                InstallationParametersUtil.IsEnabled(parameters, SubSystem.WelfareEsocial))
            {
                result.Add(new CobolRuntimePrerequisiteStep());
            }

            if (parameters != null)
            {
                if (InstallationParametersUtil.HasRoles(parameters, ServerRole.CoreServer) ||
                    InstallationParametersUtil.HasRoles(parameters, ServerRole.EsocialServer))
                {
                    // Only the exact text "true", in any letter case, skips the collation check.
                    var skipSqlCollationCheck = string.Equals(parameters.GetValue("SkipSqlCollationCheck", ""), "true", StringComparison.InvariantCultureIgnoreCase);
                    var databaseType = InstallationParametersUtil.GetWithDomainAndGlobalFallback(parameters, "*", SubSystem.Database, "DatabaseType", "SqlServer");
                    var manageDatabase = InstallationParametersUtil.GetWithDomainAndGlobalFallback(parameters, "*", SubSystem.Database, "ManageDatabase", "false");

                    // Global database checks are added only for a SqlServer database type that
                    // this installer manages. The connect step comes before the version step for
                    // the same server.
                    if (databaseType.Equals("SqlServer", StringComparison.InvariantCultureIgnoreCase) && manageDatabase.IsBool(true))
                    {
                        var server = InstallationParametersUtil.GetWithDomainAndGlobalFallback(parameters, "*", SubSystem.Database, "DatabaseConnect", "");
                        var user = InstallationParametersUtil.GetWithDomainAndGlobalFallback(parameters, "*", SubSystem.Database, "SystemDbUser", "");
                        var password = installContext.GetPasswordWithGlobalFallback("*", SubSystem.Database, "SystemDbUserPwd", user);

                        result.Add(new MssqlConnectPrerequisiteStep(server, user, password));
                        result.Add(new MssqlVersionPrerequisiteStep(server, user, password, parameters));
                        
                        // Collation is not checked when the server has the Esocial database server
                        // role.
                        if (!InstallationParametersUtil.HasRoles(parameters, ServerRole.EsocialDatabaseServer) && !skipSqlCollationCheck)
                        {
                            result.Add(new MssqlCollationPrerequisiteStep(server, user, password, country));
                        }
                    }

                    if (parameters != null && InstallationParametersUtil.HasRoles(parameters, ServerRole.CoreServer))
                    {
                        result.Add(new SubSysCheckPrerequisiteStep(parameters));
                    }

                    // Each domain repeats the same three checks with its own settings, falling
                    // back to the global values. It passes its name so the messages identify the
                    // domain.
                    foreach (var domainName in installContext.InstallationParameters.DomainNames)
                    {
                        var databaseTypeOnDomain = InstallationParametersUtil.GetWithGlobalFallback(parameters, domainName, "DatabaseType", "SqlServer");
                        var manageDatabaseOnDomain = InstallationParametersUtil.GetWithGlobalFallback(parameters, domainName, "ManageDatabase", "false");

                        if (databaseTypeOnDomain.Equals("SqlServer", StringComparison.InvariantCultureIgnoreCase) && manageDatabaseOnDomain.IsBool(true))
                        {
                            var server = InstallationParametersUtil.GetWithGlobalFallback(parameters, domainName, "DatabaseConnect", "");
                            var user = InstallationParametersUtil.GetWithGlobalFallback(parameters, domainName, "SystemDbUser", "");
                            var password = installContext.GetPasswordWithGlobalFallback(domainName, "SystemDbUserPwd", user);

                            result.Add(new MssqlConnectPrerequisiteStep(server, user, password, domainName));
                            result.Add(new MssqlVersionPrerequisiteStep(server, user, password, parameters, domainName));

                            if (!InstallationParametersUtil.HasRoles(parameters, ServerRole.EsocialDatabaseServer) && !skipSqlCollationCheck)
                            {
                                result.Add(new MssqlCollationPrerequisiteStep(server, user, password, country, domainName));
                            }
                        }
                    }
                }
            }

            // The RabbitMQ step is skipped when the configuration is not valid, or when
            // RabbitMqConsole.ConnectionVerified records that a connection has already been
            // verified.
            if (installContext != null && installContext.InstallationParameters.GetRabbitMqConfiguration().IsValid() && !RabbitMqConsole.ConnectionVerified)
            {
                result.Add(new RabbitMqPrerequisiteStep(installContext));
            }

            return result;
        }
    }
}
