/*
 * Compares the free space of the target directory's drive, as reported by the drive helper,
 * against a threshold chosen by whether an installation already exists: 10 GB for an upgrade, 20
 * GB otherwise.
 */
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    /// <summary>
    /// Checks the free space of the drive Lifecare is (to be) installed on: a new installation needs more
    /// room than an upgrade of an existing one.
    /// </summary>
    public class DiskSpacePrerequisiteStep : BasePrerequisiteStep
    {
        /// <summary>
        /// The L suffix keeps the product in long, since 20 * 1024 * 1024 * 1024 in int arithmetic
        /// would overflow; the value is 21,474,836,480 bytes.
        /// </summary>
        public const long RequiredFreeSpaceNewInstallation = 20L * 1024 * 1024 * 1024;
        public const long RequiredFreeSpaceUpgrade = 10L * 1024 * 1024 * 1024;
        private const string DefaultDrive = @"C:\";

        private readonly ExistingInstallationInfo _previousInstallationInfo;
        private readonly InstallationDirectories _installationDirectories;
        private readonly IDriveInfoHelper _driveInfoHelper;

        public DiskSpacePrerequisiteStep(ExistingInstallationInfo previousInstallationInfo, InstallationDirectories installationDirectories, IDriveInfoHelper driveInfoHelper)
        {
            _previousInstallationInfo = previousInstallationInfo;
            _installationDirectories = installationDirectories;
            _driveInfoHelper = driveInfoHelper;
        }

        public override string Name => "Disk space validation.";

        public override IEnumerable<string> Dependencies => new List<string> { $"{ToGb(RequiredSpace)} GB free disk space is required on {Drive}" };

        /// <summary>
        /// A null ExistingInstallationInfo counts as a new installation.
        /// </summary>
        private long RequiredSpace => _previousInstallationInfo != null && _previousInstallationInfo.Installed ? RequiredFreeSpaceUpgrade : RequiredFreeSpaceNewInstallation;

        private string Drive
        {
            get
            {
                var target = _installationDirectories?.TargetDirectory;
                // A target of D:\Lifecare gives D:\, while a missing, blank or relative target has
                // no root and falls back to C:\.
                var root = string.IsNullOrWhiteSpace(target) ? null : Path.GetPathRoot(target);
                return string.IsNullOrEmpty(root) ? DefaultDrive : root;
            }
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            var freeSpace = _driveInfoHelper.GetTotalAvailableFreeSpace(Drive);
            if (freeSpace >= RequiredSpace)
            {
                return PrerequisiteStepStatus.Valid;
            }

            InstructionList.Add($"There is {ToGb(freeSpace)} GB free disk space on {Drive}." + System.Environment.NewLine + $"At least {ToGb(RequiredSpace)} GB is required.");
            return PrerequisiteStepStatus.Invalid;
        }

        /// <summary>
        /// Integer division truncates, so 15.9 GB of free space is reported as 15 GB, while the
        /// comparison in OnValidate uses the exact byte count.
        /// </summary>
        private static long ToGb(long bytes) => bytes / (1024 * 1024 * 1024);
    }
}
