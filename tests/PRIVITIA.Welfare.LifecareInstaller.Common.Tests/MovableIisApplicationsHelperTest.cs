/*
 * Drives MovableIisApplicationsHelper against mocked configuration readers and writers and
 * verifies the exact writer calls. Values go to the "*-*" key at state CustomerAdmin, under keys
 * built from the application name.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Tests
{
    [TestClass]
    public class MovableIisApplicationsHelperTest
    {
        /// <summary>
        /// MSTest makes a new instance for each test, so these mocks, their setups and their
        /// recorded calls never carry over between tests.
        /// </summary>
        private readonly Mock<IConfigurationReader2> _reader = new Mock<IConfigurationReader2>();
        private readonly Mock<IConfigurationWriter> _writer = new Mock<IConfigurationWriter>();

        [TestMethod]
        public void RegisteredApplicationIsWrittenAndFlushed()
        {
            new MovableIisApplicationsHelper(_reader.Object, _writer.Object).RegisterIisApplication("Care.Web", "care.zip", true);

            // The dot in "Care.Web" becomes an underscore in the key segment, while the Name value
            // keeps the dot. The Movable flag is written as the bool text "True".
            _writer.Verify(w => w.AddValue("*-*", State.CustomerAdmin, "LifecareInstaller.IisApplication.Care_Web.Name", "Care.Web"));
            _writer.Verify(w => w.AddValue("*-*", State.CustomerAdmin, "LifecareInstaller.IisApplication.Care_Web.Source", "care.zip"));
            _writer.Verify(w => w.AddValue("*-*", State.CustomerAdmin, "LifecareInstaller.IisApplication.Care_Web.Movable", "True"));
            // The values are written in one batch, followed by exactly one Flush.
            _writer.Verify(w => w.Flush(), Times.Once);
        }

        [TestMethod]
        public void OverrideRolesAreMergedIgnoringCase()
        {
            var roles = "WebServer,CoreServer";
            // The out variable makes the mock return "WebServer,CoreServer" for this exact key.
            _reader.Setup(r => r.TryGetString("LifecareInstaller.IisApplication.Care.OverrideRoles", out roles)).Returns(true);

            new MovableIisApplicationsHelper(_reader.Object, _writer.Object).RegisterOverrideRoles("Care", new[] { "webserver", "ApplicationServer" });

            // "webserver" matches the existing "WebServer" ignoring case, so it is not added
            // again. The existing order and spelling are kept, and only "ApplicationServer" is
            // appended.
            _writer.Verify(w => w.AddValue("*-*", State.CustomerAdmin, "LifecareInstaller.IisApplication.Care.OverrideRoles", "WebServer,CoreServer,ApplicationServer"));
        }
    }
}
