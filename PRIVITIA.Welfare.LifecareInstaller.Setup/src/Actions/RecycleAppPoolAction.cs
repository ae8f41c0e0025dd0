/*
 * Recycles IIS application pools through IisAppPoolUtil, passing this action's log. The action is
 * added unless InstallationParametersUtil.OnlyClassic reports a classic-only installation.
 */
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class RecycleAppPoolAction : BaseAction, IAction
    {
        public RecycleAppPoolAction(IInstallContext installContext)
            : base(installContext)
        {
        }

        public string Description { get { return "Recycle IIS application pools"; } }

        public bool ShouldBeAdded()
        {
            return !InstallationParametersUtil.OnlyClassic(InstallContext.InstallationParameters);
        }

        protected override void Run()
        {
            IisAppPoolUtil.RecycleAppPools(Log);
        }
    }
}
