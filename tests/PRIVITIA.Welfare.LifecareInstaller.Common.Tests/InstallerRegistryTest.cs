/*
 * Writes values through the Registry wrapper under the current and the older installer subkeys,
 * then reads them through InstallerRegistry, which must fall back to the older subkey when a name
 * is absent under the current one. Each test removes the subkeys it wrote in a finally block.
 * Under Mono the class points the file-backed registry at a temporary folder and deletes that
 * folder in the class cleanup.
 */
using System;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using Registry = PRIVITIA.Welfare.LifecareInstaller.Common.OS.Registry;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    /// <summary>
    /// InstallerRegistry over the real Registry class; under Mono that is Mono's file-backed registry,
    /// kept in a temporary folder here (MONO_REGISTRY_PATH) so the test needs no rights on /etc.
    /// </summary>
    [TestClass]
    public class InstallerRegistryTest
    {
        private const string SubKey = @"SOFTWARE\Bramezo\LifecareInstaller";
        private const string OldSubKey = @"SOFTWARE\Bramezo\Titan\LifecareInstaller";

        /// <summary>
        /// Unique for each run, so values left by an earlier run cannot be read here.
        /// </summary>
        private static readonly string RegistryPath = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));

        [ClassInitialize]
        public static void UseTemporaryRegistry(TestContext context)
        {
            // The type Mono.Runtime resolves only under Mono; elsewhere the variable stays unset
            // and the system registry is used.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // This is set in ClassInitialize, before any test creates a Registry, so Mono's
                // registry opens in the temporary folder.
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryPath);
            }
        }

        [ClassCleanup]
        public static void RemoveTemporaryRegistry()
        {
            // The folder exists only if Mono created it, hence the check.
            if (Directory.Exists(RegistryPath)) Directory.Delete(RegistryPath, true);
        }

        [TestMethod]
        public void ReadsMetaServiceAndTargetDir()
        {
            var registry = new Registry();
            registry.Write(SubKey, "MetaService", "https://meta.local/MetaService");
            registry.Write(SubKey, "TargetDir", @"C:\Program Files\Lifecare");
            try
            {
                var installerRegistry = new InstallerRegistry(registry);

                Assert.AreEqual("https://meta.local/MetaService", installerRegistry.ReadRegistryKey("MetaService"));
                Assert.AreEqual(@"C:\Program Files\Lifecare", installerRegistry.TryReadRegistryKey("TargetDir"));
                // TryReadRegistryKey gives null for an absent name instead of throwing.
                Assert.IsNull(installerRegistry.TryReadRegistryKey("NoSuchValue"));
            }
            finally
            {
                registry.TryRemove(SubKey);
            }
        }

        [TestMethod]
        public void FallsBackToTheOldKey()
        {
            var registry = new Registry();
            // Clearing the current subkey first means the read below can only be satisfied from
            // OldSubKey.
            registry.TryRemove(SubKey);
            registry.Write(OldSubKey, "OldValue", "from Titan");
            try
            {
                Assert.AreEqual("from Titan", new InstallerRegistry(registry).ReadRegistryKey("OldValue"));

                // A fresh InstallerRegistry over the same Registry removes the whole old subkey,
                // so the value written there can no longer be read.
                new InstallerRegistry(registry).TryRemoveOldRegistrySubKey();
                Assert.IsFalse(registry.TryReadString(OldSubKey, "OldValue", out _));
            }
            finally
            {
                registry.TryRemove(OldSubKey);
            }
        }
    }
}
