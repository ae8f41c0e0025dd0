/*
 * Converts the operational service's installation and diagnostics data contracts into
 * OperationalWsResult trees. An installation result becomes one top-level step that mirrors
 * MainStep, with each step's Details mapped recursively into nested steps. A diagnostics result
 * becomes a flat list of steps with no nesting. Overall success comes from MainStep's state in the
 * first case and from IsOperational in the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using DataContracts = PRIVITIA.Welfare.Common.Web.Services.V1;
using WE.Deploy.Entities;

namespace WE.Deploy.Gateways
{
    internal static class ResultTranslator
    {
        /// <summary>
        /// Success is false only when MainStep is exactly Failure, so a NotExecuted main step still
        /// counts as success. The collection initializer adds to the Steps list the result object
        /// already holds.
        /// </summary>
        public static OperationalWsResult Map(DataContracts.InstallationResult result)
        {
            return new OperationalWsResult
            {
                Success = result.MainStep.State != DataContracts.InstallationState.Failure,
                Steps = { Map(result.MainStep) }
            };
        }

        private static IEnumerable<OperationalWsResultStep> Map(IEnumerable<DataContracts.InstallationStep> installationSteps)
        {
            return installationSteps != null
                ? installationSteps.Select(Map)
                : Enumerable.Empty<OperationalWsResultStep>();
        }

        /// <summary>
        /// Nested Details are mapped through the same method, so the whole tree is converted
        /// depth-first. Each level is materialized with ToList, and null Details give an empty
        /// list.
        /// </summary>
        public static OperationalWsResultStep Map(DataContracts.InstallationStep installationStep)
        {
            return new OperationalWsResultStep
            {
                CorrelationId = installationStep.CorrelationId,
                Message = installationStep.Message,
                Name = installationStep.Name,
                StartTime = installationStep.StartTime,
                TotalTime = ToTimeSpan(installationStep.TotalTime),
                State = Map(installationStep.State),
                Steps = Map(installationStep.Details).ToList()
            };
        }

        /// <summary>
        /// First tries XmlConvert's ISO 8601 duration format, where "PT1M30S" gives 90 seconds. It
        /// then falls back to TimeSpan.TryParse, where "00:01:30" gives the same result. Empty or
        /// unparsable text gives TimeSpan.Zero instead of an error.
        /// </summary>
        private static TimeSpan ToTimeSpan(string timeStr)
        {
            if (string.IsNullOrEmpty(timeStr))
            {
                return TimeSpan.Zero;
            }
            try
            {
                return XmlConvert.ToTimeSpan(timeStr);
            }
            catch(Exception)
            {
                if (!TimeSpan.TryParse(timeStr, out var timeSpan))
                {
                    return TimeSpan.Zero;
                }
                return timeSpan;
            }
        }

        private static OperationalWsResultState Map(DataContracts.InstallationState installationState)
        {
            switch (installationState)
            {
                case DataContracts.InstallationState.NotExecuted:
                    return OperationalWsResultState.NotExecuted;
                // NotSupported: nothing to install for this name, a skipped step
                case DataContracts.InstallationState.NotSupported:
                case DataContracts.InstallationState.Success:
                case DataContracts.InstallationState.SuccessWithInfo:
                case DataContracts.InstallationState.Completed:
                    return OperationalWsResultState.Success;
                // Failure and any state not listed above both map to Failed.
                default:
                    return OperationalWsResultState.Failed;
            }
        }

        /// <summary>
        /// A diagnostics result has no main step; its steps are added directly to the result, and
        /// StatusText is carried over unchanged.
        /// </summary>
        public static OperationalWsResult Map(DataContracts.DiagnosticsResult result)
        {
            var diagnosticsResult = new OperationalWsResult
            {
                Success = result.IsOperational,
                StatusText = result.StatusText
            };
            diagnosticsResult.Steps.AddRange(Map(result.Steps));

            return diagnosticsResult;
        }

        private static IEnumerable<OperationalWsResultStep> Map(IEnumerable<DataContracts.DiagnosticStep> diagnosticSteps)
        {
            return diagnosticSteps != null
                ? diagnosticSteps.Select(Map)
                : Enumerable.Empty<OperationalWsResultStep>();
        }

        /// <summary>
        /// Messages are joined with newlines, so ["a", "b"] gives "a\nb" and null gives an empty
        /// string. CorrelationId, StartTime and TotalTime keep their defaults because diagnostic
        /// steps carry none of them.
        /// </summary>
        private static OperationalWsResultStep Map(DataContracts.DiagnosticStep diagnosticStep)
        {
            return new OperationalWsResultStep
            {
                Name = diagnosticStep.Description,
                Message = string.Join("\n", diagnosticStep.Messages ?? Enumerable.Empty<string>()),
                State = diagnosticStep.Succeeded ? OperationalWsResultState.Success : OperationalWsResultState.Failed
            };
        }
    }
}
