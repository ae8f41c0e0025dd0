/*
 * Runs the deploy gateway OperationalWsGateway against the service that OperationalServiceTest
 * hosts. Declaring the same partial class shares its _address and the host opened in StartService.
 * MonoOperationalWsGateway only changes the channel, capping its OperationTimeout after the base
 * has created it. The tests check how the gateway maps the service's diagnostics steps and
 * installation step tree into OperationalWsResult steps and states.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Web.Services.V1;
using WE.Deploy.Entities;
using WE.Deploy.Gateways;

namespace PRIVITIA.Welfare.Common.Web.Services.Tests
{
    /// <summary>
    /// 031's gateway with its own channel, whose operation timeout is capped: Mono cannot send with the
    /// long-running binding's TimeSpan.MaxValue (HttpWebRequest.Timeout is an int of milliseconds).
    /// </summary>
    public class MonoOperationalWsGateway : OperationalWsGateway
    {
        /// <summary>
        /// Passes null as the first base argument and a SysLog named for this test class.
        /// </summary>
        public MonoOperationalWsGateway() : base(null, new SysLog("OperationalWsGatewayTest"))
        {
        }

        protected override IOperationalService CreateChannel(OperationalWsConfig operationalWsConfig, string uri)
        {
            // The base builds the channel from the config and the uri first; only its timeout is
            // then changed.
            IOperationalService channel = base.CreateChannel(operationalWsConfig, uri);
            ((IContextChannel)channel).OperationTimeout = TimeSpan.FromMinutes(1);
            return channel;
        }
    }

    public partial class OperationalServiceTest
    {
        [TestMethod]
        public void GatewayPerformDiagnosticsMapsTheStepsOfTheService()
        {
            OperationalWsResult result = new MonoOperationalWsGateway().PerformDiagnostics(new OperationalWsConfig { Path = _address }, null, "D1");

            Assert.AreEqual(OperationalWsResultState.Success, result.Steps.Single(s => s.Name == "Settings of D1").State);
            // Success must equal whether every mapped step is Success, for whatever steps the
            // domain run returns.
            Assert.AreEqual(result.Steps.All(s => s.State == OperationalWsResultState.Success), result.Success);
        }

        [TestMethod]
        public void GatewayInstallMapsTheStepTreeAndStates()
        {
            OperationalWsResult result = new MonoOperationalWsGateway().Install(new OperationalWsConfig { Path = _address }, "D1");

            Assert.IsTrue(result.Success);
            // The service's main step becomes the single top-level step, with its details nested
            // below it.
            OperationalWsResultStep main = result.Steps.Single();
            Assert.AreEqual("Install D1", main.Name);
            Assert.AreEqual(OperationalWsResultState.Completed, main.State);
            CollectionAssert.AreEqual(new[] { "Database", "Files" }, main.Steps.Select(s => s.Name).ToArray());
            Assert.AreEqual("2 files skipped", main.Steps[1].Message);
        }

        [TestMethod]
        public void GatewayForcedInstallWithoutDatabaseCredentialsIsForced()
        {
            // Passes null as the third argument and true as the fourth. The message "forced" shows
            // that the service received force=true.
            OperationalWsResult result = new MonoOperationalWsGateway().Install(new OperationalWsConfig { Path = _address }, "D1", null, true);

            Assert.AreEqual("forced", result.Steps.Single().Message);
        }
    }
}
