/*
 * Base class for installer actions. It holds the install context and exposes its log, OS,
 * parameters and directories. The public Run stores the installation action and the progress
 * window, then calls the subclass's Run. UpdateProgress reports positions inside that window, so
 * its values only make sense once the public Run has started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public abstract class BaseAction
    {
        private InstallationAction _installationAction;
        private int _actionProgressOffset;
        private int _actionProgressTotal;

        protected IInstallContext InstallContext { get; }
        protected ILog Log => InstallContext.Log;
        protected IOs Os => InstallContext.Os;
        protected IInstallationParameters InstallationParameters => InstallContext.InstallationParameters;
        protected InstallationDirectories InstallationDirectories => InstallContext.InstallationDirectories;

        public virtual bool ShouldHandleStepCount => false;

        /// <summary>
        /// The context must carry InstallationParameters; if they are null, construction throws.
        /// </summary>
        protected BaseAction(IInstallContext installContext)
        {
            InstallContext = installContext;

            if (InstallContext.InstallationParameters == null)
                throw new ArgumentNullException(nameof(installContext), "InstallationParameters not set");
        }

        protected void UpdateProgress(int current)
        {
            // The cast requires the subclass to also implement IAction; otherwise it throws
            // InvalidCastException.
            var description = ((IAction)this).Description;
            // The reported step is offset plus current. For example, offset 3, current 2 and total
            // 10 report step 5 of 10. If no handler is set, nothing is reported.
            InstallContext?.OnActionProgress?.Invoke(description, _installationAction, _actionProgressOffset + current, _actionProgressTotal);
        }

        public void Run(InstallationAction installationAction, int actionProgressOffset, int actionProgressTotal)
        {
            _installationAction = installationAction;
            _actionProgressOffset = actionProgressOffset;
            _actionProgressTotal = actionProgressTotal;
            Run();
        }
        protected abstract void Run();

        public virtual IEnumerable<ParameterItem> VerifyDependencies()
        {
            return Enumerable.Empty<ParameterItem>();
        }

        /// <summary>
        /// By default an action counts as one step, and ShouldHandleStepCount is false.
        /// </summary>
        public virtual int GetStepCount()
        {
            return 1;
        }
    }
}
