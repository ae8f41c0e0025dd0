/*
 * Turns the artifacts listed by the install context's manifest reader into install steps. The
 * constructor walks each downloaded artifact that is neither a database artifact nor one of five
 * named service, console or agent archives, and registers one ArtifactAction for it: packages go
 * into the install handler, every other type into the post-install handler. GetServerRole and
 * GetInstallationType map the artifact type to the role and installation-type filters passed with
 * each action, and a memory cache service archive adds an extra configuration step. Dependency
 * verification reports nothing for this installer.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
    using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
    using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
    using WE.Deploy.Entities;
    using WE.Deploy.Manifests;

    /// <summary>
    /// The manifest installer.
    /// </summary>
    public class ManifestInstaller : BaseInstaller, ISystemInstaller
    {
        /// <summary>Initializes a new instance of the <see cref="ManifestInstaller"/> class.</summary>
        /// <param name="installContext">The install context.</param>
        public ManifestInstaller(Entities.InstallContext installContext)
            : base(installContext, false)
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", "ManifestInstaller", installContext.Package);

            // Id matches ignore case under the invariant culture, so "we.agent.zip" is skipped
            // too. Database artifacts are dropped here and so never reach GetInstallationType,
            // whose switch has no case for them and would throw.
            foreach (IArtifact artifact in InstallContext.ManifestReader.GetArtifacts().Where(
                a => a.IsDownloaded()
                && !a.Id.Equals("PRIVITIA.Welfare.Common.MetaService.zip", StringComparison.InvariantCultureIgnoreCase)
                && !a.Id.Equals("WE.Platform.MetaService.zip", StringComparison.InvariantCultureIgnoreCase)
                && !a.Id.Equals("PRIVITIA.Welfare.Common.MetaConsole.zip", StringComparison.InvariantCultureIgnoreCase)
                && !a.Id.Equals("PRIVITIA.Welfare.Common.LogService.zip", StringComparison.InvariantCultureIgnoreCase)
                && !a.Id.Equals("WE.Agent.zip", StringComparison.InvariantCultureIgnoreCase)
                && a.Type != ArtifactType.Database))
            {
                if (artifact.Type == ArtifactType.Package)
                {
                    // Package artifacts always get the flag true, and traced through the helpers
                    // they carry ServerRole.WebServer and InstallationType.Setup.
                    this.InstallActionHandler.Add(new ArtifactAction(this.InstallContext, artifact, true), GetServerRole(artifact.Type), GetInstallationType(artifact.Type));
                }
                else
                {
                    // Every non-package artifact gets the flag true except the web analytics OLAP
                    // archive, which gets false, and each is registered as Important in the
                    // post-install handler. A File artifact, for example, gets ServerRole.None and
                    // InstallationType.ClientRegistry.
                    bool isSkipIfNotIncluded = !artifact.Id.Equals("WE.Education.WebAnalytics.OLAP.zip", StringComparison.InvariantCultureIgnoreCase);
                    this.PostInstallActionHandler.Add(new ArtifactAction(this.InstallContext, artifact, isSkipIfNotIncluded), GetServerRole(artifact.Type), GetInstallationType(artifact.Type), ActionImportance.Important);
                }

                // This check runs for every artifact that passed the filter, whatever its type, so
                // if both memory cache archives are present, two MemoryCacheConfigurationAction
                // entries are added.
                if (artifact.Id.Equals("WE.Platform.MemoryCache.Service.zip", StringComparison.InvariantCultureIgnoreCase) ||
                    artifact.Id.Equals("PRIVITIA.Welfare.Common.MemoryCache.Service.zip", StringComparison.InvariantCultureIgnoreCase))
                {
                    this.PostInstallActionHandler.Add(new MemoryCacheConfigurationAction(installContext), ActionImportance.Normal);
                }
            }
        }

        /// <summary>Gets the name.</summary>
        public string Name => "ManifestInstaller";

        /// <summary>Verify dependencies.</summary>
        /// <returns>Missing dependency list.</returns>
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            // Returns an empty sequence: no parameters are checked and the action handlers are not
            // asked for their dependencies.
            return Enumerable.Empty<ParameterItem>();
        }

        /// <summary>Gets the default server role.</summary>
        /// <returns>Default Server Role.</returns>
        protected override ServerRole GetDefaultServerRole()
        {
            // Combines all five roles shown, the same default as the other installers here.
            return ServerRole.AppServer | ServerRole.WebApiServer | ServerRole.WebServer | ServerRole.DatabaseServer | ServerRole.MetadataServer;
        }

        /// <summary>Gets the installation type.</summary>
        /// <param name="artifactType">Type of the artifact.</param>
        /// <returns>InstallationType.</returns>
        /// <exception cref="Exception">Thrown for an unsupported artifact type.</exception>
        private static InstallationType GetInstallationType(ArtifactType artifactType)
        {
            // An artifact type outside these seven cases throws, and the exception propagates out
            // of the ManifestInstaller constructor. File and TssEntity map only to ClientRegistry,
            // while MetaFrameworkAssembly, EsbService and Meta add Client.
            switch (artifactType)
            {
                case ArtifactType.MetaFrameworkAssembly:
                    return InstallationType.Client | InstallationType.ClientRegistry;
                case ArtifactType.DatabaseScript:
                    return InstallationType.Database;
                case ArtifactType.Package:
                    return InstallationType.Setup;
                case ArtifactType.File:
                    return InstallationType.ClientRegistry;
                case ArtifactType.TssEntity:
                    return InstallationType.ClientRegistry;
                case ArtifactType.EsbService:
                    return InstallationType.Client | InstallationType.ClientRegistry;
                case ArtifactType.Meta:
                    return InstallationType.Client | InstallationType.ClientRegistry;
                default:
                    throw new Exception(string.Format("Unsupported type {0}", artifactType));
            }
        }

        /// <summary>Gets the server role.</summary>
        /// <param name="artifactType">Type of the artifact.</param>
        /// <returns>ServerRole.</returns>
        private static ServerRole GetServerRole(ArtifactType artifactType)
        {
            // Only DatabaseScript and Package are tied to WebServer, and every other type yields
            // ServerRole.None. A DatabaseScript artifact still reaches the post-install handler
            // here with WebServer, because only ArtifactType.Database is filtered out.
            switch (artifactType)
            {
                case ArtifactType.DatabaseScript:
                case ArtifactType.Package:
                    return ServerRole.WebServer;
                default:
                    return ServerRole.None;
            }
        }
    }
}
