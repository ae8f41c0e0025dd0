/*
 * Builds the Velletec installer by registering its actions, in order, with the handlers the base
 * class provides: install, post-install and feature activation. During install, a TsbAction stop
 * and a TsbAction start bracket the file extraction, and both share StoppedBrokers and TsbFilter.
 * After that come the meta service URI, the system ini files, services, batches and applications.
 * The remaining members override the base class's server role and TSB filter hooks and expose the
 * installer's name and dependency check.
 */
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Installers
{
    /// <summary>Installs the Velletec platform's server part: its files, meta and my messages system ini files and services.</summary>
    public class VelletecInstaller : BaseSystemInstaller, ISystemInstaller
    {
        /// <summary>
        /// Passes true here, where VooInstaller passes false, along with the server and client part
        /// names.
        /// </summary>
        public VelletecInstaller(InstallContext installContext) : base(installContext, true, "VelletecServer", "VelletecClient")
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} {1}", nameof(VelletecInstaller), installContext.Package);

            // The Stop and Start actions share StoppedBrokers, so whatever the first one records
            // is the set the second one handles around the extraction between them.
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Stop, TsbFilter));
            InstallActionHandler.Add(new FileExtractAction(installContext, ServerPart, ServerDefinitionFileUri));
            InstallActionHandler.Add(new TsbAction(installContext, StoppedBrokers, ServiceHandlingType.Start, TsbFilter));
            InstallActionHandler.Add(new SetMetaServiceUriAction(installContext));
            InstallActionHandler.Add(new SystemIniFileAction(installContext, GetSystemIniFiles()));
            // Only some actions are registered with an explicit ActionImportance; the others use
            // whatever Add gives without one.
            InstallActionHandler.Add(new WindowsServiceAction(installContext, ServerDefinitionFileUri), ActionImportance.Normal);
            InstallActionHandler.Add(new BatchAction(installContext, ServerDefinitionFileUri), ActionImportance.Normal);
            InstallActionHandler.Add(new ApplicationAction(installContext, ServerDefinitionFileUri));

            PostInstallActionHandler.Add(new PublicLocalhostAction(installContext), ActionImportance.Normal);
            PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));

            // Activation registers only the licensed-features action for the Velletec subsystem.
            ActivateFeaturesActionHandler.Add(new ActivateLicensedFeaturesAction(installContext, SubSystem.Velletec));
        }

        protected override ServerRole GetDefaultServerRole() => ServerRole.CoreServer;

        /// <summary>
        /// A single prefix, unlike a role set; the dot is part of the string.
        /// </summary>
        protected override string[] TsbFilterPrefix => new[] { "Velletec." };

        protected override string TsbFilterKey => "VelletecTsbFilter";

        public string Name => "Velletec";

        /// <summary>
        /// ToList runs the handler's dependency check at the time of the call instead of deferring
        /// it to whoever enumerates the result.
        /// </summary>
        public IEnumerable<ParameterItem> VerifyDependencies() => InstallActionHandler.VerifyDependencies().ToList();

        /// <summary>
        /// Produces exactly two ini entries, labelled Meta and MyMessages, from the file names
        /// "meta" and "mymessages" with a null second argument; SystemIniFileAction receives them
        /// in that order.
        /// </summary>
        private List<SystemIniFile> GetSystemIniFiles()
        {
            return new List<SystemIniFile>
            {
                GetVelletecSystemIniFile(GetSystemIniFileName("meta", null), "Meta"),
                GetVelletecSystemIniFile(GetSystemIniFileName("mymessages", null), "MyMessages")
            };
        }
    }
}
