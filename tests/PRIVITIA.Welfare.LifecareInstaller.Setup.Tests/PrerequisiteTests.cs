/*
 * Tests the disk-space and database prerequisite steps, alone and inside the collection that
 * validates them. A fake drive helper maps drive roots to free bytes, so each disk test sets the
 * space for the root of a temp install directory and builds a step with Step, which also says
 * whether an earlier installation exists. Validate fills a step's Status, Instructions and
 * Exception, and Reset puts the step back to pending. The database tests aim at a loopback port
 * that was freed just before, so the login fails without any network.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Tests
{
    [TestClass]
    public class PrerequisiteTests
    {
        /// <summary>
        /// The L suffix keeps 1024 * 1024 * 1024 in 64 bits, so 5 * Gb = 5,368,709,120 does not
        /// overflow an int.
        /// </summary>
        private const long Gb = 1024L * 1024 * 1024;

        /// <summary>
        /// Drive roots that were never set have no entry in FreeSpace, so the lookup throws
        /// KeyNotFoundException; FailingCheckIsInvalidWithItsException depends on that.
        /// </summary>
        private class Drives : IDriveInfoHelper
        {
            public readonly Dictionary<string, long> FreeSpace = new Dictionary<string, long>();
            public long GetTotalAvailableFreeSpace(string driveName) => FreeSpace[driveName];
        }

        private static readonly string Target = Path.Combine(Path.GetTempPath(), "Lifecare");
        /// <summary>
        /// Drive is the root of Target, such as "C:\" on Windows or "/" on Unix; each disk test
        /// must set this key so the step finds its drive.
        /// </summary>
        private static readonly string Drive = Path.GetPathRoot(Target);

        private static DiskSpacePrerequisiteStep Step(Drives drives, bool installed) =>
            new DiskSpacePrerequisiteStep(new ExistingInstallationInfo { Installed = installed }, new InstallationDirectories(Target), drives);

        [TestMethod]
        public void DriveBelowRequiredSizeFailsTheCollection()
        {
            var drives = new Drives();
            drives.FreeSpace[Drive] = 5 * Gb;
            // With no earlier installation the step needs the most space, so 5 GB is enough to
            // fail it.
            var collection = new PrerequisiteStepCollection { Step(drives, false) };

            // The second argument is passed as false, and the text that comes back must name the
            // failing step.
            Assert.IsFalse(collection.Validate(out var text, false));
            Assert.AreEqual(PrerequisiteStepStatus.Invalid, collection[0].Status);
            StringAssert.Contains(text, "Disk space");
            StringAssert.Contains(collection[0].Instructions, "20 GB");
        }

        [TestMethod]
        public void FactoryReportsFailedDiskSpaceStep()
        {
            var drives = new Drives();
            drives.FreeSpace[@"C:\"] = 5 * Gb; // no context, no previous installation: the default drive
            // With a null context the factory must yield exactly one disk-space step, because
            // Single throws on none or on several.
            var step = PrerequisiteStepCollectionFactory.Create(null, drives).OfType<DiskSpacePrerequisiteStep>().Single();

            Assert.IsFalse(new PrerequisiteStepCollection { step }.Validate(out _, false));
            Assert.AreEqual(PrerequisiteStepStatus.Invalid, step.Status);
            StringAssert.Contains(step.Instructions, "20 GB");
        }

        [TestMethod]
        public void UpgradeNeedsLessSpaceThanNewInstallation()
        {
            var drives = new Drives();
            // 15 GB lies between what an upgrade needs and the 20 GB a new installation needs, so
            // only the installed flag decides the outcome.
            drives.FreeSpace[Drive] = 15 * Gb;

            Assert.IsTrue(Step(drives, true).Validate());
            Assert.IsFalse(Step(drives, false).Validate());
        }

        [TestMethod]
        public void ResetClearsStatusAndInstructions()
        {
            var drives = new Drives();
            // Zero free bytes makes the failure certain, so Reset has a filled Status and
            // Instructions to clear.
            drives.FreeSpace[Drive] = 0;
            var step = Step(drives, false);
            step.Validate();

            step.Reset();

            Assert.AreEqual(PrerequisiteStepStatus.Pending, step.Status);
            Assert.AreEqual(string.Empty, step.Instructions);
        }

        [TestMethod]
        public void FailingCheckIsInvalidWithItsException()
        {
            var step = Step(new Drives(), false); // no such drive: the lookup throws

            // The thrown lookup error must come back as a false result with the exception kept,
            // not escape from Validate.
            Assert.IsFalse(step.Validate());
            Assert.AreEqual(PrerequisiteStepStatus.Invalid, step.Status);
            Assert.IsInstanceOfType(step.Exception, typeof(KeyNotFoundException));
        }

        [TestMethod]
        public void FailedDatabaseLoginKeepsItsException()
        {
            // Port 0 lets the OS pick a free port; reading it and then stopping the listener
            // leaves a port that nothing holds.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // "host,port" is the server form the SQL client accepts.
            var server = "127.0.0.1," + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop(); // nothing listens there: opening the connection fails

            // Both step types must report a refused connection the same way: Invalid, a login
            // message, and the exception kept.
            foreach (var step in new BasePrerequisiteStep[] { new MssqlConnectPrerequisiteStep(server, "sa", "secret"), new MssqlCollationPrerequisiteStep(server, "sa", "secret", "se") })
            {
                Assert.IsFalse(step.Validate());
                Assert.AreEqual(PrerequisiteStepStatus.Invalid, step.Status);
                StringAssert.Contains(step.Instructions, "Failed to log in");
                // The second argument names the step in the failure message, so it is clear which
                // of the two failed.
                Assert.IsNotNull(step.Exception, step.Name);
            }
        }
    }
}
