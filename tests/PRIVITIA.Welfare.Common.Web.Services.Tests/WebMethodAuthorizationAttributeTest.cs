using System;
using System.Security;
using System.Security.Permissions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Web.Services.Security;

namespace PRIVITIA.Welfare.Common.Web.Services.Tests
{
    /// <summary>
    /// With AppSettings the attribute's values name the appSettings keys (App.config) that hold the
    /// permission's domain, realm and timeout. It runs in an AppDomain of its own: once a test has made an
    /// HttpContext, Mono reads appSettings from a web configuration instead of the App.config.
    /// </summary>
    [TestClass]
    public class WebMethodAuthorizationAttributeTest
    {
        [TestMethod]
        public void TheDomainRealmAndTimeoutAreReadFromTheSettingsTheyName()
        {
            AppDomain domain = AppDomain.CreateDomain("WebMethodAuthorizationAttributeTest", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(CreatePermission);
                SecurityElement permission = SecurityElement.FromString((string)domain.GetData("permission"));

                Assert.AreEqual("CORP", permission.Attribute("domain"));
                Assert.AreEqual("Welfare", permission.Attribute("realm"));
                Assert.AreEqual("30", permission.Attribute("timeout"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void CreatePermission()
        {
            var attribute = new WebMethodAuthorizationAttribute(SecurityAction.Demand) { AppSettings = true, Domain = "AuthDomain", Realm = "AuthRealm", Timeout = 45 };
            AppDomain.CurrentDomain.SetData("permission", attribute.CreatePermission().ToXml().ToString());
        }
    }
}
