/*
 * Installs only a client part: the base receives an empty server part and subSystem + "Client" as
 * the client part, so "Bdm" gives "BdmClient". The constructor registers client file extraction
 * for ClientInstall on the Bou role, then the post-install TCU and classic package actions. There
 * are no dependencies to verify, and ToString returns the client part.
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
    /// <summary>
    /// Installer for the clients (typically TCU)
    /// </summary>
    /// <remarks>
    /// Used stand-alone, or from installers of subsystems, to install client.
    /// </remarks>
    public class ClientInstaller : BaseSystemInstaller, ISystemInstaller
    {
        /// <inheritdoc />
        public string Name { get { return "Client"; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="installContext">The install context</param>
        /// <param name="subSystem">The sub-system name</param>
        public ClientInstaller(InstallContext installContext, string subSystem) : base(installContext, true, string.Empty, subSystem + "Client")
        {
            Log.TraceMsg(LogEventType.Information, "Initializing {0} ({1}) {2}", "ClientInstaller", subSystem, installContext.Package);

            InstallActionHandler.Add(new FileExtractAction(InstallContext, ClientPart, null), ServerRole.Bou, InstallationType.ClientInstall);

            // The TCU action is always given SubSystem.Bdm, whatever subSystem was passed to the
            // constructor.
            PostInstallActionHandler.Add(new TcuAction(installContext, SubSystem.Bdm, ClientPart, ClientDefinitionFileUri), ServerRole.Bou, InstallationType.ClientInstall);
            PostInstallActionHandler.Add(new ClassicInstallationPackageAction(installContext));
        }

        /// <inheritdoc />
        protected override ServerRole GetDefaultServerRole()
        {
            // Defaults to the Bou role, the same role both role-filtered actions above are
            // restricted to.
            return ServerRole.Bou;
        }

        /// <inheritdoc />
        public IEnumerable<ParameterItem> VerifyDependencies()
        {
            return Enumerable.Empty<ParameterItem>();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return ClientPart;
        }
    }
}
