/*
 * Checks that a value put into Config.CustomConfiguration takes precedence over the app setting
 * with the same key, and that ClearCustomConfiguration brings the app setting back.
 */
using System.IO;
using System.Web;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.CustomSolutions.Configuration.Utils;

namespace PRIVITIA.Welfare.CustomSolutions.Configuration.Tests
{
    [TestClass]
    public class ConfigTest
    {
        [TestCleanup]
        public void Cleanup()
        {
            // Both resets run after every test, so a request context or an override left by one
            // test cannot leak into the next.
            HttpContext.Current = null;
            Config.ClearCustomConfiguration();
        }

        [TestMethod]
        public void OverrideWinsOverAppSettingsUntilCleared()
        {
            Assert.AreEqual("settings-actor", Config.GetAppSetting("Actor"));
            Config.CustomConfiguration["Actor"] = "override-actor";
            Assert.AreEqual("override-actor", Config.GetAppSetting("Actor"));
            Config.ClearCustomConfiguration();
            Assert.AreEqual("settings-actor", Config.GetAppSetting("Actor"));
        }
    }
}
