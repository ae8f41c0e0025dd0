/*
 * Exercises the OperationalService base class through SampleOperationalService, hosted over
 * BasicHttpBinding at a free loopback address. It also exercises the client helpers that reach it:
 * channels, OperationalServiceActions, DiagnosticEndpointAction and ResetManager. StartService
 * runs once for the class, pointing the static ConfigurationManager at the meta file and opening
 * the host. StopService aborts the host, and the partial class's gateway tests use the same host
 * and address. Most tests call through a new channel, where a domain query parameter selects the
 * domain diagnostics. One test calls FailingDomainOperationalService in process under a hand-made
 * static HttpContext.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.Common.Web;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Common.Web.Services.V1;
using CommonDiagnostics = PRIVITIA.Welfare.Common.Diagnostics;
using Installers = PRIVITIA.Welfare.Common.Installers;

namespace PRIVITIA.Welfare.Common.Web.Services.Tests
{
    /// <summary>An application's OperationalService: its own diagnostics and installation steps.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class SampleOperationalService : OperationalService
    {
        /// <summary>
        /// One passing and one failing step, so the whole result is not operational and its status
        /// text comes from the Queue step.
        /// </summary>
        public override void OnPerformDiagnostics(CommonDiagnostics.DiagnosticsResult result)
        {
            var database = new CommonDiagnostics.DiagnosticStep("Sample") { Description = "Database", Succeeded = true };
            database.Messages.Add("connected");
            result.Steps.Add(database);
            var queue = new CommonDiagnostics.DiagnosticStep("Sample") { Description = "Queue", Succeeded = false };
            queue.Messages.Add("queue down");
            result.Steps.Add(queue);
        }

        /// <summary>
        /// Adds one passing step named after the domain.
        /// PerformDiagnosticsForADomainRunsTheDomainSteps looks for it.
        /// </summary>
        public override bool OnPerformDiagnosticsForEachDomain(CommonDiagnostics.DiagnosticsResult result, string domain)
        {
            result.Steps.Add(new CommonDiagnostics.DiagnosticStep("Sample") { Description = "Settings of " + domain, Succeeded = true });
            return true;
        }

        /// <summary>
        /// Parameters come from the query string given to Install. fail=true throws before any step
        /// exists, domain names the main step (default "all"), and force=true sets its message. The
        /// main step is left Running, and InstallReturnsTheStepTreeWithItsStates expects Install to
        /// complete it. Database is completed through CompleteStep, while Files is given
        /// SuccessWithInfo and a message.
        /// </summary>
        public override void OnInstall(Installers.InstallationResult result, QueryStrings parameters)
        {
            if (parameters.GetBool("fail", false))
                throw new InvalidOperationException("disk full");

            result.MainStep = new Installers.InstallationStep("Install " + parameters.GetString("domain", "all")) { State = Installers.InstallationState.Running };
            if (parameters.GetBool("force", false))
                result.MainStep.Message = "forced";
            result.MainStep.AddDetail("Database").CompleteStep();
            var files = result.MainStep.AddDetail("Files");
            files.State = Installers.InstallationState.SuccessWithInfo;
            files.Message = "2 files skipped";
        }
    }

    /// <summary>An application whose diagnostics of a domain throw.</summary>
    public class FailingDomainOperationalService : OperationalService
    {
        /// <summary>
        /// Returns true without adding common steps, so only the domain diagnostics, which throw,
        /// are exercised.
        /// </summary>
        protected override bool PerformCommonDiagnostics(CommonDiagnostics.DiagnosticsResult result) => true;

        public override bool OnPerformDiagnosticsForEachDomain(CommonDiagnostics.DiagnosticsResult result, string domain) =>
            throw new InvalidOperationException("no database");
    }

    [TestClass]
    public partial class OperationalServiceTest
    {
        private static ServiceHost _host;
        private static string _address;
        private static string _sysLogFile;

        [ClassInitialize]
        public static void StartService(TestContext context)
        {
            // Port 0 lets the system choose a free port. The listener is stopped so that the host
            // can bind the port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _address = "http://127.0.0.1:" + port + "/Sample/OperationalService.svc";

            // the configuration is a meta file, which sends the SysLog to a file and registers the
            // service as diagnostic endpoint "Sample"
            string directory = Path.Combine(Path.GetTempPath(), "operationalservicetest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            _sysLogFile = Path.Combine(directory, "syslog.txt");
            string meta = Path.Combine(directory, "meta.xml");
            File.WriteAllText(meta, "<Meta><Common><Services><SysLog><SysLogServiceUri>" + new Uri(_sysLogFile) +
                "</SysLogServiceUri></SysLog></Services></Common><Houston><Diagnostics><Endpoints><Sample><Host><H1><HostName>h1</HostName><EndpointAddress>" +
                _address + "</EndpointAddress></H1></Host></Sample></Endpoints></Diagnostics></Houston></Meta>");
            ConfigurationManager.MetaServiceLocal = null;
            ConfigurationManager.MetaServiceUri = new Uri(meta);

            // The ServiceBehavior's PerCall mode makes the host create a new
            // SampleOperationalService for every call, so no state is kept between calls.
            _host = new ServiceHost(typeof(SampleOperationalService));
            _host.AddServiceEndpoint(typeof(IOperationalService), new BasicHttpBinding(), _address);
            _host.Open();
        }

        [ClassCleanup]
        public static void StopService()
        {
            // Abort tears the host down without waiting for calls still open, unlike Close.
            _host.Abort();
        }

        /// <summary>
        /// A channel as 031's OperationalWsGateway creates it, the domain in the address; with the short-running
        /// factory: Mono cannot send with the long-running one's TimeSpan.MaxValue SendTimeout (HttpWebRequest.Timeout).
        /// </summary>
        private static IOperationalService Channel(string domain = null)
        {
            // The domain goes in as a query parameter of the address. Each call gets a new
            // ExecutionContext.
            return new InternalChannelFactory<BasicHttpBinding>(AuthenticationScheme.Anonymous)
                .CreateChannel<IOperationalService>(_address + (domain == null ? "" : "?domain=" + domain), new ExecutionContext());
        }

        [TestMethod]
        public void PerformDiagnosticsReturnsTheApplicationStepsAndFailsOnAFailedStep()
        {
            // No domain parameter, so only the application's common steps run, along with whatever
            // the base class adds.
            DiagnosticsResult result = Channel().PerformDiagnostics();

            DiagnosticStep database = result.Steps.Single(s => s.Description == "Database");
            DiagnosticStep queue = result.Steps.Single(s => s.Description == "Queue");
            Assert.IsTrue(database.Succeeded);
            CollectionAssert.AreEqual(new[] { "connected" }, database.Messages);
            Assert.AreEqual("Sample", queue.Source);
            Assert.IsFalse(queue.Succeeded);
            Assert.IsFalse(result.IsOperational);
            // the status is the last message of the first failed step
            DiagnosticStep firstFailed = result.Steps.First(s => !s.Succeeded);
            Assert.AreEqual(firstFailed.Messages.Last(), result.StatusText);
        }

        [TestMethod]
        public void PerformDiagnosticsForADomainRunsTheDomainSteps()
        {
            DiagnosticsResult result = Channel("D1").PerformDiagnostics();

            // The domain run adds a step whose Source names the domain, keeps the application's
            // domain step and leaves out the common steps such as Queue.
            Assert.IsTrue(result.Steps.Single(s => s.Source == "Diagnostic for Domain D1").Succeeded);
            Assert.IsTrue(result.Steps.Any(s => s.Description == "Settings of D1"));
            Assert.IsFalse(result.Steps.Any(s => s.Description == "Queue"));
        }

        [TestMethod]
        public void PerformDiagnosticsForAllDomainsFailsWhenADomainThrows()
        {
            // The service is called in process rather than through a channel, so the request's
            // query string domain=AllDomains is given through a static HttpContext. The finally
            // block clears that context again so later tests do not see it.
            System.Web.HttpContext.Current = new System.Web.HttpContext(
                new System.Web.HttpRequest("", "http://127.0.0.1/OperationalService.asmx", "domain=AllDomains"), new System.Web.HttpResponse(TextWriter.Null));
            try
            {
                DiagnosticsResult result = new FailingDomainOperationalService().PerformDiagnostics();

                Assert.IsFalse(result.IsOperational);
                // An exception thrown by a domain's diagnostics becomes the status "Unhandled
                // exception", and its message is kept in a failed step.
                Assert.AreEqual("Unhandled exception", result.StatusText);
                Assert.IsTrue(result.Steps.Any(s => !s.Succeeded && s.Messages.Contains("no database")));
            }
            finally
            {
                System.Web.HttpContext.Current = null;
            }
        }

        [TestMethod]
        public void InstallReturnsTheStepTreeWithItsStates()
        {
            // The parameters are a query string, the same form OnInstall reads through
            // QueryStrings.
            InstallationResult result = Channel().Install("domain=D1");

            Assert.AreEqual("Install D1", result.MainStep.Name);
            // a main step left running is completed by Install
            Assert.AreEqual(InstallationState.Completed, result.MainStep.State);
            // TotalTime arrives as text, and it must differ from zero's text, showing that the
            // time was measured.
            Assert.AreNotEqual(TimeSpan.Zero.ToString(), result.MainStep.TotalTime);
            CollectionAssert.AreEqual(new[] { "Database", "Files" }, result.MainStep.Details.Select(d => d.Name).ToArray());
            Assert.AreEqual(InstallationState.Completed, result.MainStep.Details[0].State);
            Assert.AreEqual(InstallationState.SuccessWithInfo, result.MainStep.Details[1].State);
            Assert.AreEqual("2 files skipped", result.MainStep.Details[1].Message);
        }

        [TestMethod]
        public void InstallReportsAnExceptionOfTheApplicationAsFailure()
        {
            // The exception is not passed to the caller; it comes back as a Failure main step
            // whose message is prefixed with "Unhandled exception: ".
            InstallationResult result = Channel().Install("fail=true");

            Assert.AreEqual(InstallationState.Failure, result.MainStep.State);
            Assert.AreEqual("Unhandled exception: disk full", result.MainStep.Message);
        }

        [TestMethod]
        public void OperationalServiceActionsInstallTellsSuccessFromFailure()
        {
            var actions = new OperationalServiceActions(new ExecutionContext());

            // Install is reduced to a bool: true for the completed installation, false for the one
            // whose main step failed.
            Assert.IsTrue(actions.Install(_address, "domain=D1"));
            Assert.IsFalse(actions.Install(_address, "fail=true"));

            // the steps of the failed installation are in the SysLog
            for (int i = 0; i < 50 && !SysLogHas("[Failure] Steps"); i++)
                System.Threading.Thread.Sleep(100);
            Assert.IsTrue(SysLogHas("Message: Unhandled exception: disk full"));
        }

        [TestMethod]
        public void DiagnosticEndpointActionInstallsAndResetsThroughTheRegisteredEndpoint()
        {
            // "Sample" is looked up under Houston Diagnostics Endpoints in the meta file, which
            // leads to _address.
            var action = new Actions.DiagnosticEndpointAction("Sample");

            var install = action.Install("domain=D1");
            Assert.IsTrue(install.Success);
            Assert.AreEqual("Installed using " + _address, install.Messages.Single().Message);

            // The reset's messages are joined into the assertion text so that a failure shows why.
            var reset = action.ResetConfiguration(true);
            Assert.IsTrue(reset.Success, string.Join("; ", reset.Messages.Select(m => m.Message)));
            Assert.AreEqual("Reset configuration on " + _address, reset.Messages.Last().Message);

            // An endpoint name with no entry in the meta makes Install report failure rather than
            // throw.
            Assert.IsFalse(new Actions.DiagnosticEndpointAction("Missing").Install().Success);
        }

        private static bool SysLogHas(string text)
        {
            // A missing file counts as not containing the text.
            return File.Exists(_sysLogFile) && File.ReadAllText(_sysLogFile).Contains(text);
        }

        [TestMethod]
        public void ResetManagerResetsTheApplicationOrReportsError()
        {
            MetaServiceResult reset = new ResetManager(new ExecutionContext()).ResetApplicationConfiguration(_address);
            Assert.AreEqual(MetaServiceResultCode.Success, reset.Code, reset.Text);

            // A port that was free a moment ago has nothing listening on it, so a reset against it
            // must come back as the Error code rather than as an exception.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string closed = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/OperationalService.svc";
            listener.Stop();
            MetaServiceResult error = new ResetManager(new ExecutionContext()).ResetApplicationConfiguration(closed);
            Assert.AreEqual(MetaServiceResultCode.Error, error.Code);
        }
    }
}
