/*
 * Implements an operational web service that reports version and host, application and system
 * information, runs diagnostics, resets configuration and runs installation. Diagnostics fill an
 * internal Diagnostics.DiagnosticsResult, first with common web checks and then through
 * overridable hooks: application-wide, for one requested domain, or for every configured domain.
 * That result is then copied into the serializable DiagnosticsResult. Install runs the OnInstall
 * hook against an Installers.InstallationResult and copies its step tree into the serializable
 * InstallationStep types. The data contract classes at the top define what the service returns on
 * the wire.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web;

using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.Web;
using PRIVITIA.Welfare.Common.Web.Services.Actions;
using PRIVITIA.Welfare.Common.Web.Services.Security;
using PRIVITIA.Welfare.Common.Web.Services.V1.ResultTypes;

namespace PRIVITIA.Welfare.Common.Web.Services.V1
{
    /// <summary>
    /// Explicit DataMember orders fix the element order in the serialized form regardless of
    /// property declaration order.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class AssemblyInfo
    {
        [DataMember(Order = 0)]
        public string AssemblyName { get; set; }
        [DataMember(Order = 1)]
        public string AssemblyFullName { get; set; }
        [DataMember(Order = 2)]
        public string AssemblyVersion { get; set; }
        [DataMember(Order = 3)]
        public string AssemblyDescription { get; set; }
        [DataMember(Order = 4)]
        public string AssemblyProduct { get; set; }
        [DataMember(Order = 5)]
        public string AssemblyCopyright { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class AppSetting
    {
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public string Value { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class SystemInformation
    {
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [DataMember]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        [DataMember]
        public string LicenseKey
        {
            get { return _licenseKey; }
            set { _licenseKey = value; }
        }

        private string _name = string.Empty;
        private string _version = string.Empty;
        private string _licenseKey = string.Empty;
    }

    /// <summary>
    /// Serializable diagnostics summary returned to callers; the constructor gives StatusText and
    /// Steps non-null values so CopyResultToServiceResult can append to them.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class DiagnosticsResult
    {
        public DiagnosticsResult()
        {
            StatusText = string.Empty;
            Steps = new List<DiagnosticStep>();
        }

        [DataMember(IsRequired = true)]
        public bool IsOperational { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string StatusText { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public List<DiagnosticStep> Steps { get; set; }
    }

    /// <summary>
    /// Wire form of one diagnostic check, filled field by field from a Diagnostics.DiagnosticStep
    /// in CopyResultToServiceResult.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class DiagnosticStep
    {
        private string _source = string.Empty;
        private string _description = string.Empty;
        private bool _succeeded;
        /// <summary>
        /// Defaults to local construction time; copied steps overwrite it with the source check's
        /// timestamp.
        /// </summary>
        private DateTime _timeStamp = DateTime.Now;
        private string _hint = string.Empty;
        private StringList _messages = new StringList();

        [DataMember(EmitDefaultValue = false)]
        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [DataMember(IsRequired = true, Order = 2)]
        public bool Succeeded
        {
            get { return _succeeded; }
            set { _succeeded = value; }
        }

        [DataMember(IsRequired = true, Order = 3)]
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        public string Hint
        {
            get { return _hint; }
            set { _hint = value; }
        }

        [DataMember(EmitDefaultValue = false, Order = 5)]
        public StringList Messages
        {
            get { return _messages; }
            set { _messages = value; }
        }
    }

    /// <summary>
    /// Marked as a collection data contract so the messages serialize as a plain list in the
    /// service namespace.
    /// </summary>
    [Serializable]
    [CollectionDataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class StringList : List<string>
    {
        /// <summary>
        /// Empty constructor, needs to be here to be used with xml serialization
        /// </summary>
        /// <remarks>
        /// Example:
        /// var v = new StringList{"string"};
        /// </remarks>
        public StringList()
        {
        }

        public StringList(IEnumerable<String> items)
            : base(items)
        {

        }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class OperationResult
    {
        private bool _succeeded;
        private string _message = string.Empty;

        [DataMember]
        public bool Succeeded
        {
            get { return _succeeded; }
            set { _succeeded = value; }
        }
        [DataMember]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class InstallationResult
    {
        /// <summary>
        /// CompletedTime set here is a default only; Install overwrites it just before returning.
        /// </summary>
        public InstallationResult()
        {
            MainStep = new InstallationStep();
            CompletedTime = DateTime.Now;
        }

        [DataMember(EmitDefaultValue = false)]
        public InstallationStep MainStep { get; set; }

        [DataMember(IsRequired = true, Order = 1)]
        public DateTime CompletedTime { get; set; }
    }

    [Serializable]
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Web.Services.V1.OperationalService")]
    public class InstallationStep
    {
        /// <summary>
        /// New steps start as NotExecuted with an empty Details list, so recursive copying can add
        /// children without a null check.
        /// </summary>
        public InstallationStep()
        {
            State = InstallationState.NotExecuted;
            Details = new List<InstallationStep>();
        }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public InstallationState State { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public string Message { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public string CorrelationId { get; set; }

        /// <summary>
        /// Has no DataMember, so it is computed locally and never serialized.
        /// </summary>
        public bool HasCorrelationId { get { return !string.IsNullOrEmpty(CorrelationId); } }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        public List<InstallationStep> Details { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a StartTime left at DateTime's default value is left out of
        /// the output.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 5)]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Holds the string form of the application step's TotalTime.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 6)]
        public string TotalTime
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Unlike the other types here it carries no DataContract attribute, and Roles and Properties
    /// stay null until assigned.
    /// </summary>
    [Serializable]
    public class Relative
    {
        private string m_personId = string.Empty;
        private string m_firstName = string.Empty;
        private string m_lastName = string.Empty;
        private List<string> m_roles;
        private SerializableDictionary<string, string> m_properties;

        public string PersonId
        {
            get { return m_personId; }
            set { m_personId = value; }
        }

        public string FirstName
        {
            get { return m_firstName; }
            set { m_firstName = value; }
        }

        public string LastName
        {
            get { return m_lastName; }
            set { m_lastName = value; }
        }

        public List<string> Roles
        {
            get { return m_roles; }
            set { m_roles = value; }
        }

        public SerializableDictionary<string, string> Properties
        {
            get { return m_properties; }
            set { m_properties = value; }
        }
    }

    public class OperationalService : WebService, IOperationalService
    {
        /// <summary>
        /// Query string value that selects diagnostics for every configured domain, matched
        /// case-insensitively, so "alldomains" also works.
        /// </summary>
        private const string MacroAllDomains = "AllDomains";
        public string GetServiceContractVersion()
        {
            return "V1-2";
        }

        public HostInformation GetHostInformation()
        {
            return new HostInformation();
        }

        public ApplicationInformation GetApplicationInformation()
        {
            ApplicationInformation info = new ApplicationInformation();
            // Exposes only the configured application key as a single app setting.
            info.AppSettings.Add(new AppSetting { Key = "ApplicationKey", Value = PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.ApplicationKey });

            return info;
        }

        public virtual SystemInformation GetSystemInformation()
        {
            return new SystemInformation();
        }

        public DiagnosticsResult PerformDiagnostics()
        {
            PRIVITIA.Welfare.Common.Diagnostics.DiagnosticsResult result = new PRIVITIA.Welfare.Common.Diagnostics.DiagnosticsResult();
            // Starts from a fresh internal result; the overload below also accepts one a caller
            // has already partly filled.
            return PerformDiagnostics(result);
        }

        /// <summary>
        /// Order: common checks, then domain or application hooks, then a copy into the wire
        /// result. Exceptions from a single domain in the all-domains loop are recorded and the
        /// loop moves on. Any other exception is caught below and still yields a result.
        /// </summary>
        public DiagnosticsResult PerformDiagnostics(PRIVITIA.Welfare.Common.Diagnostics.DiagnosticsResult result)
        {
            DiagnosticsResult serviceResult = new DiagnosticsResult();
            try
            {
                result.IsOperational = true;
                // "OK" is the one status text CopyResultToServiceResult does not carry over, so a
                // healthy run ends with an empty status text.
                result.StatusText = "OK";
                bool domainFailed = false;

                // Common checks run first and their boolean result is not used, so their steps
                // come before any domain steps.
                PerformCommonDiagnostics(result);

                string domain = string.Empty;
                // The domain comes from the ASP.NET query string or, under WCF without an
                // HttpContext, from the HTTP request message property. When neither supplies it,
                // the value stays null or empty.
                if (HttpContext.Current != null)
                {
                    domain = HttpContext.Current.Request.QueryString["domain"];
                }
                else if (System.ServiceModel.OperationContext.Current != null)
                {
                    var requestMessageProperty = System.ServiceModel.OperationContext.Current.IncomingMessageProperties[System.ServiceModel.Channels.HttpRequestMessageProperty.Name] as System.ServiceModel.Channels.HttpRequestMessageProperty;

                    if (requestMessageProperty != null)
                    {
                        domain = new PRIVITIA.Welfare.Common.QueryString(requestMessageProperty.QueryString).GetString("domain", string.Empty);
                    }
                }
                if ((string.IsNullOrEmpty(domain)))
                {
                    // No domain requested, so only the application-wide hook runs.
                    OnPerformDiagnostics(result);
                }
                else
                {
                    if (!(string.IsNullOrEmpty(domain)) && domain.Equals(MacroAllDomains, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (var dom in PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.ListDomains())
                        {
                            try
                            {
                                // The summary step is added before the hook runs, so steps the
                                // hook appends follow it. Its Succeeded flag is then replaced by
                                // the hook's return value.
                                var domainConfigDiag = new PRIVITIA.Welfare.Common.Diagnostics.DiagnosticStep(string.Format("Diagnostic for Domain {0}", dom.DomainId)) { Succeeded = true };
                                domainConfigDiag.Messages.Add("Summary Given Below");
                                result.Steps.Add(domainConfigDiag);
                                domainConfigDiag.Succeeded = OnPerformDiagnosticsForEachDomain(result, dom.DomainId);
                            }
                            catch (Exception e)
                            {
                                // A failing domain's step goes straight into serviceResult.Steps
                                // rather than result. It therefore ends up ahead of all copied
                                // steps, and the loop goes on to the next domain.
                                var domainConfigDiag = new DiagnosticStep();
                                serviceResult.IsOperational = false;
                                serviceResult.StatusText = "Unhandled exception";
                                domainFailed = true;
                                domainConfigDiag.Succeeded = false;
                                domainConfigDiag.Description = string.Format("Perform Diagnostics for Domain: {0} failed", dom.DomainId);
                                domainConfigDiag.Messages.Add("unhandled exception");
                                // Walks the InnerException chain, adding one message line per
                                // exception, outermost first.
                                while (e != null)
                                {
                                    domainConfigDiag.Messages.Add(e.Message);
                                    e = e.InnerException;
                                }
                                serviceResult.Steps.Add(domainConfigDiag);
                            }
                        }
                    }
                    else
                    {
                        var domainConfigDiag = new PRIVITIA.Welfare.Common.Diagnostics.DiagnosticStep(string.Format("Diagnostic for Domain {0}", domain)) { Succeeded = true };
                        domainConfigDiag.Messages.Add("Summary Given Below");
                        result.Steps.Add(domainConfigDiag);
                        // A single named domain has no per-domain catch, so an exception here goes
                        // to the outer handler.
                        domainConfigDiag.Succeeded = OnPerformDiagnosticsForEachDomain(result, domain);
                    }
                }

                // CopyResultToServiceResult resets IsOperational to true and clears StatusText,
                // which is why a per-domain failure must be applied again afterwards through
                // domainFailed.
                CopyResultToServiceResult(result, serviceResult);
                if (domainFailed)
                {
                    serviceResult.IsOperational = false;
                    serviceResult.StatusText = "Unhandled exception";
                }
            }
            catch (Exception e)
            {
                // Copies whatever steps were gathered before the failure, then appends each
                // exception message. Example: an outer "A" wrapping an inner "B" gives "Unhandled
                // exception: A: B".
                CopyResultToServiceResult(result, serviceResult);
                serviceResult.IsOperational = false;
                serviceResult.StatusText = "Unhandled exception";
                while (e != null)
                {
                    serviceResult.StatusText += ": ";
                    serviceResult.StatusText += e.Message;
                    e = e.InnerException;
                }
            }

            return serviceResult;
        }

        /// <summary>
        /// Performs common WEB diagnostics for all WEB applications.
        /// </summary>
        /// <param name="result">DiagnosticsResult instance. New instances are automatically added to this collection.</param>
        /// <returns>Returns false if last diagnostic failed, otherwise true.</returns>
        protected virtual bool PerformCommonDiagnostics(PRIVITIA.Welfare.Common.Diagnostics.DiagnosticsResult result)
        {
            return CommonWebDiagnostics.PerformDiagnostics(result);
        }

        /// <summary>
        /// Derives the overall status. A result status text other than "OK" is kept. Otherwise the
        /// first failing step sets it to its last message, or to "Failed: " plus its description if
        /// it has none. Example: steps [ok, failed with messages "x","y", failed] give
        /// IsOperational false and StatusText "y". Steps are appended, so existing entries in
        /// serviceResult.Steps stay in front.
        /// </summary>
        private static void CopyResultToServiceResult(PRIVITIA.Welfare.Common.Diagnostics.DiagnosticsResult result, DiagnosticsResult serviceResult)
        {
            serviceResult.IsOperational = true;
            serviceResult.StatusText = string.Empty;

            // Check if we should append overall status
            if (result.StatusText != "OK")
            {
                serviceResult.StatusText = result.StatusText;
            }

            foreach (PRIVITIA.Welfare.Common.Diagnostics.DiagnosticStep check in result.Steps)
            {
                DiagnosticStep step = new DiagnosticStep();
                step.Source = check.Source;
                step.Description = check.Description;
                step.Hint = check.Hint;
                step.Succeeded = check.Succeeded;
                step.TimeStamp = check.TimeStamp;
                // Messages are added into the step's own list rather than sharing the source list.
                step.Messages.AddRange(check.Messages);

                // Check if we should append overall status
                if (!check.Succeeded)
                {
                    serviceResult.IsOperational = false;

                    if (serviceResult.StatusText.Length == 0)
                    {
                        if (check.Messages.Count > 0)
                            serviceResult.StatusText = check.Messages[check.Messages.Count - 1];
                        else
                            serviceResult.StatusText = "Failed: " + check.Description;
                    }
                }

                serviceResult.Steps.Add(step);
            }
        }

        /// <summary>
        /// Performs application specific diagnostics
        /// </summary>
        /// <param name="result">DiagnosticsResult instance. New instances are automatically added to this collection.</param>
        public virtual void OnPerformDiagnostics(PRIVITIA.Welfare.Common.Diagnostics.DiagnosticsResult result)
        {
        }

        /// <summary>
        /// Performs application specific diagnostics for each domain present in PRIVITIA.Welfare.Common.Configuration.ConfigurationManager
        /// </summary>
        /// <param name="result">DiagnosticsResult instance. New instances are automatically added to this collection.</param>
        /// <returns>Returns false if last diagnostic failed, otherwise true.</returns>
        public virtual bool OnPerformDiagnosticsForEachDomain(PRIVITIA.Welfare.Common.Diagnostics.DiagnosticsResult result, string domain)
        {
            // Default reports success, so a domain with no override shows only its summary step
            // marked as succeeded.
            return true;
        }

        public virtual OperationResult ResetConfiguration(string domain)
        {
            // Logs under the given domain before resetting it; an exception from the reset
            // propagates, otherwise the result is always Succeeded.
            new PRIVITIA.Welfare.Common.Diagnostics.SysLog("OperationalService", domain).ReportInformation(string.Format("ResetConfiguration triggered for domain {0}", domain));
            PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Reset(domain);
            return new OperationResult { Succeeded = true };
        }

        public virtual OperationResult ResetAllConfiguration()
        {
            // Logs under the system domain, then resets configuration for all domains.
            new PRIVITIA.Welfare.Common.Diagnostics.SysLog("OperationalService", PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain.DomainId).ReportInformation("ResetAllConfiguration triggered");
            PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Reset();
            return new OperationResult { Succeeded = true };
        }

        /// <summary>
        /// Runs the OnInstall hook and always returns a result. On success or failure, the
        /// application step tree is copied, and CompletedTime is stamped at the end.
        /// </summary>
        public InstallationResult Install(string parametersRaw)
        {
            var result = new InstallationResult();
            var applicationResult = new PRIVITIA.Welfare.Common.Installers.InstallationResult();

            try
            {
                if (string.IsNullOrWhiteSpace(parametersRaw))
                {
                    // Whitespace or null input becomes an empty string so QueryStrings parses an
                    // empty parameter set.
                    parametersRaw = String.Empty;
                }

                QueryStrings parameters = new QueryStrings(parametersRaw);

                // In case we have pending configuration changes, we should ensure that they do not break the installation
                // The changes are normally something that the installation corrects
                PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.Reset();

                // The hook may replace MainStep, and the default marks it "Not supported" and
                // NotExecuted. A main step still Running afterwards is completed here so the
                // reported state is final.
                OnInstall(applicationResult, parameters);

                // Complete the main step if any specific install implementation did not do it
                if (applicationResult.MainStep.State == PRIVITIA.Welfare.Common.Installers.InstallationState.Running)
                    applicationResult.MainStep.CompleteStep();

                // Fill in the results
                CopyStepsToServiceResult(applicationResult.MainStep, result.MainStep);
            }
            catch (Exception e)
            {
                // Copies the steps gathered so far, then forces the main step to Failure. A
                // message already set by a step takes precedence over the exception text.
                CopyStepsToServiceResult(applicationResult.MainStep, result.MainStep);
                result.MainStep.State = InstallationState.Failure;

                if (string.IsNullOrEmpty(result.MainStep.Message))
                    result.MainStep.Message = "Unhandled exception: " + e.Message;

                // If with have not reported any error until now, we should report the exception to isolate the problem.
                if (string.IsNullOrEmpty(result.MainStep.CorrelationId))
                {
                    // Logs the exception only when no step has already reported a correlation id,
                    // and stores the id that ReportError returns.
                    result.MainStep.CorrelationId = new PRIVITIA.Welfare.Common.Diagnostics.SysLog("OperationalService.Install", PRIVITIA.Welfare.Common.Configuration.ConfigurationManager.SystemDomain).ReportError("Unhandled exception when installing application", e);
                }
            }

            // Overwrites the constructor's timestamp so it reflects when installation actually
            // finished, on both paths.
            result.CompletedTime = DateTime.Now;
            return result;
        }

        public string GetInstallationParameters()
        {
            // Returns the string form of the parameters supplied by the overridable hook, empty by
            // default.
            return (OnGetInstallationParameters()).ToString();
        }

        /// <summary>
        /// Recursive, depth-first copy of an installer step into its wire form. State is mapped by
        /// enum member name, so every installer state name must also exist in the service
        /// InstallationState, or Enum.Parse throws.
        /// </summary>
        private static void CopyStepsToServiceResult(PRIVITIA.Welfare.Common.Installers.InstallationStep applicationStep, InstallationStep step)
        {
            step.Name = applicationStep.Name;
            step.Message = applicationStep.Message;
            step.CorrelationId = applicationStep.CorrelationId;
            //The following is done to use the classes under common.web.services and avoid a dependancy on common classes with CRs.
            step.State = (InstallationState)Enum.Parse(typeof(InstallationState), applicationStep.State.ToString());
            step.StartTime = applicationStep.StartTime;
            step.TotalTime = applicationStep.TotalTime.ToString();

            foreach (PRIVITIA.Welfare.Common.Installers.InstallationStep applicationSubStep in applicationStep.Details)
            {
                InstallationStep subStep = new InstallationStep();
                CopyStepsToServiceResult(applicationSubStep, subStep);
                step.Details.Add(subStep);
            }
        }

        /// <summary>
        /// An installation process that will have to be overridden by the application.
        /// </summary>
        /// <param name="result">Contains information about the install</param>
        /// <param name="parameters">Changes or action that specific applications might require.</param>
        public virtual void OnInstall(PRIVITIA.Welfare.Common.Installers.InstallationResult result, QueryStrings parameters)
        {
            // Default when an application supplies no installer: a "Not supported" main step left
            // NotExecuted, so Install does not complete it.
            result.MainStep = new PRIVITIA.Welfare.Common.Installers.InstallationStep("Not supported") { State = PRIVITIA.Welfare.Common.Installers.InstallationState.NotExecuted };
        }

        public virtual QueryStrings OnGetInstallationParameters()
        {
            // Default offers no installation parameters.
            return new QueryStrings();
        }

        /// <summary>
        /// Default does nothing; meant for overriding.
        /// </summary>
        public virtual void ResetHostConfiguration()
        {
        }

        /// <summary>
        /// Resets the configuration of an endpoint.
        /// </summary>
        /// <param name="step">The step to report progress on.</param>
        /// <param name="endpointName">The name of the endpoint to reset.</param>
        protected static void ResetEndpointConfiguration(PRIVITIA.Welfare.Common.Installers.InstallationStep step, string endpointName)
        {
            // Asks a DiagnosticEndpointAction for the named endpoint to reset its configuration,
            // passing true, and maps the outcome onto the given step.
            DiagnosticEndpointAction action = new DiagnosticEndpointAction(endpointName);
            Contracts.Feature.V1.FeatureResult result = action.ResetConfiguration(true);

            if (result.Success == true)
            {
                step.State = PRIVITIA.Welfare.Common.Installers.InstallationState.Completed;
            }
            else
            {
                step.State = PRIVITIA.Welfare.Common.Installers.InstallationState.Failure;
                // On failure each feature message becomes one line, "text - Success" or "text -
                // Failure", joined with newlines.
                step.Message = string.Join("\n",
                    from m in result.Messages
                    select m.Message + " - " + (m.Success ? "Success" : "Failure"));
            }
        }
    }
}
