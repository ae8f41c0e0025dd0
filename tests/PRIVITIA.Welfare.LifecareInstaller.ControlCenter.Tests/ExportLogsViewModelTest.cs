using System.Xml;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Tests
{
    /// <summary>
    /// Where the export page reads a subsystem's PCC log (its view model needs WPF; the table is named by a static method).
    /// </summary>
    [TestClass]
    public class ExportLogsViewModelTest
    {
        [TestMethod]
        public void PccLogTable_IsNamedByTheSubsystemsDatabaseAndTableOwner()
        {
            var xml = new XmlDocument();
            xml.LoadXml("<parameters><domains><domain name=\"D1\"><system name=\"familycare\">" +
                        "<parameter key=\"Database\" value=\"IFODB\" /><parameter key=\"TableOwner\" value=\"ifo\" />" +
                        "</system></domain></domains></parameters>");

            var information = ExportLogsViewModel.CreatePccLogInformation(new InstallationParametersXml(xml, "memory"), "D1", SubSystem.FamilyCare);

            Assert.AreEqual("IFODB.ifo.LD0P0LOG", information.Database + "." + information.Schema + "." + information.LogTable);
        }
    }
}
