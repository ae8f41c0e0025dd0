/*
 * Unpacks the IIS configuration files from a zip into a target folder when no IIS configuration
 * directory exists yet. The constructor builds an UnzipAction over the zip only when the zip file
 * exists, unless an action is injected.
 */
using System;
using System.Text.RegularExpressions;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.Actions;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class UnzipPackageAction : BaseAction, IAction
    {
        private readonly string _zipPath;
        private readonly string _targetPath;
        private readonly IUnzipAction _unzipAction;

        #region Properties

        public string Description
        {
            get { return "Unzip IIS Configuration files"; }
        }
        #endregion Properties

        #region Constructors

        public UnzipPackageAction(IInstallContext installContext, string zipPath, string targetPath, IUnzipAction unzipAction = null)
            : base(installContext)
        {
            _zipPath = zipPath;
            _targetPath = targetPath;
            // When no action is injected and the zip is missing, _unzipAction stays null;
            // ShouldBeAdded also requires the zip to exist.
            _unzipAction = unzipAction ?? (InstallContext.Os.File.Exists(_zipPath) ? new UnzipAction(zipPath, new NullSysLog()) : null);
        }
        #endregion Constructors

        protected override void Run()
        {
            // The installation.config pattern is given a ten-second match timeout.
            _unzipAction.Unzip(_targetPath,
                new Regex("installation.config", RegexOptions.None, TimeSpan.FromSeconds(10)), true);
        }

        public bool ShouldBeAdded()
        {
            // Added only when the IIS configuration directory is absent and the zip exists, so an
            // existing configuration is left in place.
            return !InstallContext.Os.Directory.Exists(InstallContext.IisConfigurationDirectory) && InstallContext.Os.File.Exists(_zipPath);
        }
    }
}
