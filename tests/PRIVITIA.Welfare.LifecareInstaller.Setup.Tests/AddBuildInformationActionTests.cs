/*
 * Runs the build-information action as an update on a host whose server role is TssAdm. Its
 * configuration is mocked: the installation tree holds build history for the hosts app1 and old3,
 * plus a Manifest node and a Hosts node, and the configured hosts list names only app1. The writer
 * mock records removals. The test then verifies that old3's history is removed and that nothing
 * outside old3 is touched.
 */
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.DAL;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Tests
{
    [TestClass]
    public class AddBuildInformationActionTests
    {
        private const string Root = "LifecareInstaller.Installation";

        /// <summary>
        /// Builds a hidden node whose name is the last dot-separated segment of its full key, so
        /// "LifecareInstaller.Installation.app1" gets the name "app1". For a key with no dot,
        /// LastIndexOf gives -1 and Substring(0) keeps the whole key.
        /// </summary>
        private static ConfigurationItem Node(string key, params ConfigurationItem[] items)
        {
            var node = new ConfigurationNodeItem(key.Substring(key.LastIndexOf('.') + 1), key, State.Hidden);
            node.Items.AddRange(items);
            return node;
        }

        /// <summary>
        /// Leaves differ only by key; the value "1" plays no part in any assertion.
        /// </summary>
        private static ConfigurationItem Value(string key) => ConfigurationItemFactory.CreateStringItem(key, "1", State.Hidden);

        [TestMethod]
        public void AnUpdateOnATssAdmServerRemovesOnlyTheHistoryOfHostsNoLongerConfigured()
        {
            var reader = new Mock<IConfigurationReader2>();
            var writer = new Mock<IConfigurationWriter>();
            var installation = Node(Root,
                Node(Root + ".app1", Node(Root + ".app1.20240101_1200", Value(Root + ".app1.20240101_1200.Build"))),
                Node(Root + ".old3", Node(Root + ".old3.20200101_1200", Value(Root + ".old3.20200101_1200.Build"))),
                Node(Root + ".Manifest", Value(Root + ".Manifest.Version"), Value(Root + ".Manifest.Created")),
                Node(Root + ".Hosts", Node(Root + ".Hosts.app1", Node(Root + ".Hosts.app1.Packages", Value(Root + ".Hosts.app1.Packages.care.Version")))));
            // It.IsIn makes ContainsKey true for just these two keys; Moq answers false for any
            // other key.
            reader.Setup(r => r.ContainsKey(It.IsIn("LifecareInstaller.Configuration.Hosts", Root))).Returns(true);
            // The configured hosts list holds only app1, so old3 in the installation tree is a
            // host that is no longer configured.
            reader.Setup(r => r["LifecareInstaller.Configuration.Hosts"]).Returns(Node("LifecareInstaller.Configuration.Hosts", Node("LifecareInstaller.Configuration.Hosts.app1")));
            reader.Setup(r => r[Root]).Returns(installation);
            // Each top-level child of the installation gets its own TryGetItem setup that hands
            // the child back through the out parameter. ToList takes a snapshot of the children
            // first.
            foreach (var child in installation.Items.ToList())
            {
                // Moq returns the value the out variable holds when the setup is made, so each
                // child needs its own local.
                var item = child;
                reader.Setup(r => r.TryGetItem(item.Key, out item)).Returns(true);
            }
            var configuration = new Mock<IConfigurationManager>();
            // The domain id "*" ties the reader and writer lookups together; the removals are
            // expected under "*-*", not under the bare id.
            configuration.Setup(c => c.SystemDomain.DomainId).Returns("*");
            configuration.Setup(c => c.GetReader("*")).Returns(reader.Object);
            configuration.Setup(c => c.GetWriter("*")).Returns(writer.Object);
            var package = new Mock<IPackageInformation>();
            package.Setup(p => p.IsUpdatePackage()).Returns(true);
            // a level without WMI's OS details, which Mono lacks
            package.Setup(p => p.Level).Returns("127_999300");
            var parameters = new InstallationParametersXml();
            parameters.AddHostValue(EnvironmentUtil.Hostname, "ThisServer", EnvironmentUtil.Hostname);
            parameters.AddHostValue(EnvironmentUtil.Hostname, "ServerRole", "TssAdm");
            var context = new Mock<IInstallContext>();
            context.Setup(c => c.InstallationParameters).Returns(parameters);
            context.Setup(c => c.ConfigurationManager).Returns(configuration.Object);
            context.Setup(c => c.PackageInformation).Returns(package.Object);
            context.Setup(c => c.Log).Returns(new NullLog());

            new AddBuildInformationAction(context.Object, false).Run(InstallationAction.Install, 0, 1);

            // The build entry of old3's only history node must be removed.
            writer.Verify(w => w.RemoveValue("*-*", Root + ".old3.20200101_1200.Build"));
            // No key outside old3 may be removed, so app1's history, Manifest and Hosts all stay.
            writer.Verify(w => w.RemoveValue(It.IsAny<string>(), It.Is<string>(k => !k.StartsWith(Root + ".old3."))), Times.Never);
        }
    }
}
