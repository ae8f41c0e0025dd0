/*
 * IIS applications for the movable roles are registered in the environment (package, source file,
 * movable or not), so they can later be moved between servers; their installed flag tells whether
 * the last deploy here succeeded.
 */
using PRIVITIA.Welfare.Common.Diagnostics;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    /// <summary>
    /// Both public methods do nothing for applications outside the movable roles, so a caller can
    /// pass every IIS application to them.
    /// </summary>
    public class MovableApplicationAction
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;
        private readonly ISysLogBase _log;

        public MovableApplicationAction(IEnvironmentConfigRepository environmentConfigRepository, ISysLogBase log)
        {
            _environmentConfigRepository = environmentConfigRepository;
            _log = log;
        }

        /// <summary>
        /// unzipAction is read only when sourceFileName is null or empty. result.Success is read
        /// after registration, so the deploy outcome must be final before this call.
        /// </summary>
        public void Move(IisAppConfig appConfig, IUnzipAction unzipAction, string sourceFileName, DeployResult result)
        {
            if (!IsMovableRoleApplication(appConfig))
            {
                return;
            }

            // For example, an empty sourceFileName and an unzipAction.Path of C:\tmp\App.zip give
            // App.zip.
            var fileName = string.IsNullOrEmpty(sourceFileName) ? System.IO.Path.GetFileName(unzipAction.Path) : sourceFileName;
            _log?.ReportDebug("Registering IIS application " + appConfig.ZipName + (appConfig.Movable ? " as movable" : string.Empty));
            _environmentConfigRepository.RegisterIisApplication(appConfig.ZipName, fileName, appConfig.Movable);
            // A non-movable application is still registered, with movable false; override roles
            // are registered only for movable ones.
            if (appConfig.Movable)
            {
                _environmentConfigRepository.RegisterOverrideRoles(appConfig.ZipName);
            }

            SetInstalled(appConfig, result.Success);
        }

        /// <summary>
        /// The same role check as Move applies here, so the flag can be changed on its own, outside
        /// a full Move.
        /// </summary>
        public void SetInstalled(IisAppConfig appConfig, bool installed)
        {
            if (IsMovableRoleApplication(appConfig))
            {
                _environmentConfigRepository.SetInstalled(appConfig.ZipName, installed);
            }
        }

        private static bool IsMovableRoleApplication(IisAppConfig appConfig)
        {
            // Both conditions must hold: the type is IisApplication and
            // IisAppMovableRolesUtil.HasMovableRoles accepts the roles.
            return appConfig.Type == IisAppType.IisApplication && IisAppMovableRolesUtil.HasMovableRoles(appConfig.Roles);
        }
    }
}
