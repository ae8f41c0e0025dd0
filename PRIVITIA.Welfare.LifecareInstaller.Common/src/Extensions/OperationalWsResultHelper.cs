/*
 * Text of an operational web service result step for logs and messages: the step's name, state and
 * message, then its sub-steps one level further indented.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WE.Deploy.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Common
{
    public static class OperationalWsResultHelper
    {
        /// <param name="onlyFailedSteps">leave out the sub-steps that did not fail (the step itself is always written)</param>
        public static string GetStepsLogMessage(this OperationalWsResultStep step, int level = 0, bool onlyFailedSteps = true)
        {
            var line = new string(' ', level * 2) + step.Name + ": " + step.State
                       + (string.IsNullOrEmpty(step.Message) ? string.Empty : " - " + step.Message);
            var subSteps = (step.Steps ?? new List<OperationalWsResultStep>())
                .Where(subStep => !onlyFailedSteps || subStep.State == OperationalWsResultState.Failed)
                .Select(subStep => GetStepsLogMessage(subStep, level + 1, onlyFailedSteps));
            return string.Join(Environment.NewLine, new[] { line }.Concat(subSteps));
        }
    }
}
