/*
 * Runs the installer's Program.Main in-process against parameter files written into a fresh
 * temporary folder and checks its exit code and console text. TestInitialize gives each test its
 * own folder, and TestCleanup deletes it recursively afterwards. Run swaps the console streams so
 * the output can be asserted and nothing waits on a keyboard.
 */
using System;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.LifecareInstaller;

namespace LifecareInstaller.Tests
{
    [TestClass]
    public class ProgramTests
    {
        private string _folder;

        [TestInitialize]
        public void CreateInstallationFolder()
        {
            _folder = Path.Combine(Path.GetTempPath(), "lci-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TestCleanup]
        public void DeleteInstallationFolder()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Standard input is an empty reader, so any prompt sees end of input instead of blocking.
        /// Both streams are restored and the output is captured in finally, so output is set even
        /// when Main throws.
        /// </summary>
        private int Run(out string output, params string[] args)
        {
            TextWriter stdout = Console.Out;
            TextReader stdin = Console.In;
            var writer = new StringWriter();
            Console.SetOut(writer);
            Console.SetIn(new StringReader(""));
            try
            {
                return Program.Main(args);
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetIn(stdin);
                output = writer.ToString();
            }
        }

        [TestMethod]
        public void RunsThePrerequisitesOnTheInstallationFolderAndStopsOnAFailedOne()
        {
            string parameters = Path.Combine(_folder, "InstallationParameters.xml");
            // TargetDir points inside the test folder, so anything the run creates there is
            // removed by cleanup.
            File.WriteAllText(parameters, "<parameters><parameter key=\"Version\" value=\"1\" />" +
                "<parameter key=\"Country\" value=\"se\" /><parameter key=\"ServerRole\" value=\"WebServer\" />" +
                "<parameter key=\"TargetDir\" value=\"" + Path.Combine(_folder, "target") + "\" /></parameters>");

            string output;
            int exitCode = Run(out output, "Install", parameters, "-silent");

            StringAssert.Contains(output, "Prerequisites:");
            // under Mono on Linux the Windows version step is never valid, so the run stops there
            StringAssert.Contains(output, "Invalid: ");
            // The captured output is passed as the failure message, so a wrong exit code shows
            // what the installer printed.
            Assert.AreEqual(1, exitCode, output);
        }

        [TestMethod]
        public void AManifestThatCannotBeLoadedIsLogged()
        {
            string parameters = Path.Combine(_folder, "InstallationParameters.xml");
            File.WriteAllText(parameters, "<parameters><parameter key=\"Version\" value=\"1\" />" +
                "<parameter key=\"ServerRole\" value=\"WebServer\" /><parameter key=\"TargetDir\" value=\"" + Path.Combine(_folder, "target") + "\" /></parameters>");
            // manifest.json sits next to the parameters file and is cut off partway through an
            // object, so it cannot be parsed.
            File.WriteAllText(Path.Combine(_folder, "manifest.json"), "{ \"Version\": ");

            string output;
            Run(out output, "Install", parameters, "-silent");

            // Only the logged error is asserted here, not the exit code.
            StringAssert.Contains(output, "Error: Unable to load manifest");
        }

        [TestMethod]
        public void MissingParametersFileEndsWithTheInstallersMessage()
        {
            string output;
            // The path names a file that does not exist, because the fresh folder is still empty,
            // and no Install command is given first.
            int exitCode = Run(out output, Path.Combine(_folder, "InstallationParameters.xml"), "-reinstall");

            Assert.AreEqual(1, exitCode);
            StringAssert.Contains(output, "Couldn't load parameters from");
        }

        [TestMethod]
        public void AnOptionTheCallersDoNotPassIsRefused()
        {
            string output;
            int exitCode = Run(out output, "-rollback");

            Assert.AreEqual(1, exitCode);
            StringAssert.Contains(output, "Syntax error of parameter -rollback: Parameter is not allowed.");
            // Besides the refusal, the output must also mention -installationtype.
            StringAssert.Contains(output, "-installationtype");
        }
    }
}
