/*
 * Builds a SystemInstallerHandler holding one test installer whose phase handlers hold recording
 * steps. Each step appends its name to _ran, and the context's progress callback appends phase,
 * action, index and count to _progress. One install action always throws, and its importance
 * decides the outcome. The first test expects a Normal failure to be passed over and the step
 * registered for InstallationType.Upgrade not to run. The second expects a Critical failure to
 * make Install return false before the post phase, and a later Rollback to run the rollback step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Tests
{
    [TestClass]
    public class InstallerTests
    {
        /// <summary>
        /// MSTest creates a new test class instance per test, so both lists start empty in each
        /// test.
        /// </summary>
        private readonly List<string> _ran = new List<string>();
        private readonly List<string> _progress = new List<string>();

        /// <summary>
        /// Always added, one step each, with no dependencies; Run ignores its arguments and calls
        /// the given delegate.
        /// </summary>
        private class StepAction : IAction
        {
            private readonly Action _run;
            public StepAction(string description, Action run) { Description = description; _run = run; }
            public string Description { get; }
            public bool ShouldHandleStepCount => false;
            public bool ShouldBeAdded() => true;
            public int GetStepCount() => 1;
            public void Run(InstallationAction installationAction, int offset, int total) => _run();
            public IEnumerable<ParameterItem> VerifyDependencies() => Enumerable.Empty<ParameterItem>();
        }

        private class TestInstaller : BaseInstaller, ISystemInstaller
        {
            public TestInstaller(InstallContext context, InstallerTests test, bool failInstall) : base(context, true)
            {
                PreInstallActionHandler.Add(test.Step("pre"));
                InstallActionHandler.Add(test.Step("install"));
                // Sits between "install" and "upgrade only"; when Critical, the steps after it are
                // expected not to run.
                InstallActionHandler.Add(new StepAction("broken", () => throw new InvalidOperationException("broken")), failInstall ? ActionImportance.Critical : ActionImportance.Normal);
                InstallActionHandler.Add(test.Step("upgrade only"), InstallationType.Upgrade);
                PostInstallActionHandler.Add(test.Step("post"));
                RollbackActionHandler.Add(test.Step("rollback"));
            }

            protected override ServerRole GetDefaultServerRole() => ServerRole.CoreServer;
            public string Name => "Test";
            public IEnumerable<ParameterItem> VerifyDependencies() => Enumerable.Empty<ParameterItem>();
        }

        /// <summary>
        /// A step that appends its own name to _ran when run.
        /// </summary>
        private StepAction Step(string name) => new StepAction(name, () => _ran.Add(name));

        private SystemInstallerHandler Handler(bool failInstall)
        {
            var parameters = new InstallationParametersXml();
            parameters.AddHostValue(EnvironmentUtil.Hostname, "ThisServer", EnvironmentUtil.Hostname);
            parameters.AddHostValue(EnvironmentUtil.Hostname, "ServerRole", "CoreServer");
            var context = new InstallContext { InstallationParameters = parameters };
            // The second callback argument is printed first. The assertions show it holds the
            // phase, such as "Install", and the first holds the action description.
            context.OnActionProgress = (status, action, index, count) => _progress.Add($"{action}:{status}:{index}/{count}");
            var handler = new SystemInstallerHandler(context);
            handler.Add(new TestInstaller(context, this, failInstall));
            return handler;
        }

        [TestMethod]
        public void InstallRunsPhasesInOrderWithProgress()
        {
            Assert.IsTrue(Handler(false).Install());

            CollectionAssert.AreEqual(new[] { "pre", "install", "post" }, _ran);
            // The install phase reports a count of 2 although three actions are registered,
            // starting at index 0.
            CollectionAssert.Contains(_progress, "Install:install:0/2");
            // The throwing action is still reported, at index 2 of 2.
            CollectionAssert.Contains(_progress, "Install:broken:2/2");
        }

        [TestMethod]
        public void CriticalFailureStopsTheInstallationAndRollbackRuns()
        {
            var handler = Handler(true);

            Assert.IsFalse(handler.Install());
            // "install" ran, "broken" threw as Critical, and neither the Upgrade-only step nor
            // "post" followed.
            CollectionAssert.AreEqual(new[] { "pre", "install" }, _ran);

            handler.Rollback();
            // Rollback runs only the rollback handler's step, appended after what Install
            // recorded.
            CollectionAssert.AreEqual(new[] { "pre", "install", "rollback" }, _ran);
        }
    }
}
