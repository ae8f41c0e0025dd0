/*
 * Installer for one subsystem: the three install phases return an ActionHandlerResult, the other
 * phases return nothing, AbortOnError is exposed, and GetActionCount reports the action count for
 * a given phase.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    public interface ISystemInstaller
    {
        bool AbortOnError { get; }

        string Name { get; }

        ActionHandlerResult PreInstall();

        ActionHandlerResult Install();

        ActionHandlerResult PostInstall();

        void Uninstall();

        void Rollback();

        void ActivateFeatures();

        void PostActivateFeatures();

        IEnumerable<ParameterItem> VerifyDependencies();

        int GetActionCount(InstallationAction installationAction);
    }
}
