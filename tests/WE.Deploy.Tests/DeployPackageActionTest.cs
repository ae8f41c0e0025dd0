/*
 * Checks that DeployPackageAction hands a package's PowerShellScript element to PowerShell as a
 * .ps1 file. A mocked package repository supplies package.xml, and a mocked process factory
 * captures the start arguments and reads the script file they name. The test then compares that
 * file's text with the script.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.Common.OS;
using WE.Deploy.Actions;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Tests
{
    /// <summary>
    /// A package (package.xml from the package repository) deployed by DeployPackageAction; the processes it starts
    /// go to a process factory that records what they were given.
    /// </summary>
    [TestClass]
    public class DeployPackageActionTest
    {
        [TestMethod]
        public void PowerShellScriptOfThePackageIsGivenToPowerShell()
        {
            const string script = "Write-Output 'deployed'";
            string arguments = null, scriptFile = null;
            var process = new Mock<IProcess>();
            // Both output streams are empty, so anything the action reads from the process ends at
            // once.
            process.Setup(p => p.StandardError).Returns(new StreamReader(new MemoryStream()));
            process.Setup(p => p.StandardOutput).Returns(new StreamReader(new MemoryStream()));
            var processFactory = new Mock<IProcessFactory>();
            processFactory.Setup(f => f.Start(It.IsAny<ProcessStartInfo>()))
                .Callback<ProcessStartInfo>(startInfo =>
                {
                    arguments = startInfo.Arguments;
                    // Takes everything after "-File " and strips the quotes, so arguments ending
                    // in -File "C:\t\a.ps1" give C:\t\a.ps1. The file is read inside Start, while
                    // it is on disk.
                    scriptFile = File.ReadAllText(arguments.Substring(arguments.IndexOf("-File ") + 6).Trim('"', '\''));
                })
                .Returns(process.Object);
            var os = new Mock<IOs>();
            os.Setup(o => o.ProcessFactory).Returns(processFactory.Object);
            var packages = new Mock<IPackageRepository>();
            // Only a null version matches; any other call gets the mock's default null stream.
            packages.Setup(r => r.GetPackageStream("WE.Scripted", null))
                .Returns(new MemoryStream(Encoding.UTF8.GetBytes("<Package><PowerShellScript>" + script + "</PowerShellScript></Package>")));
            // An empty Configuration element, with no roles, paths or variables.
            var environment = new XmlEnvironmentConfigRepository(new XDocument(new XElement("Configuration")), "Domain1");
            var context = new DeployContext(new ExecutionContext(), os.Object)
            {
                EnvironmentConfigRepository = environment,
                PackageRepository = packages.Object,
                InstallationConfigParser = new InstallationConfigParser(environment, new IisConfigRepositoryXml(environment, Path.GetTempPath()))
            };

            new DeployPackageAction(context, null, new Mock<ICommandProcessor>().Object).Deploy("WE.Scripted");

            Assert.AreEqual(script, scriptFile);
            StringAssert.EndsWith(arguments, ".ps1\"", "powershell -File runs only a .ps1 file, named in double quotes");
        }
    }
}
