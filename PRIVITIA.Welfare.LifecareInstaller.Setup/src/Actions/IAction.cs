/*
 * Contract for one installer step: whether it is added, its description and step count, running it
 * for a phase within a progress range, and dependency checks.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public interface IAction
    {
        string Description { get; }

        bool ShouldHandleStepCount { get; }

        bool ShouldBeAdded();

        int GetStepCount();

        void Run(InstallationAction installationAction, int actionProgressOffset, int actionProgressTotal);

        IEnumerable<ParameterItem> VerifyDependencies();
    }
}
