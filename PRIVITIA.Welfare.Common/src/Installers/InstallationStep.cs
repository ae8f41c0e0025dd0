/*
 * A node in a tree of installation steps: each step has a state, a message, timing and child
 * Details created through AddDetail. CompleteStep stamps the elapsed time since the step was
 * constructed. BubbleDetailsState derives a parent's state and message from its children.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.Common.Installers
{
    public class InstallationStep
    {
        public string Name { get; set; }
        public InstallationState State { get; set; }
        public string Message { get; set; }
        public List<InstallationStep> Details { get; set; }
        public string CorrelationId { get; set; }
        public DateTime StartTime { get; set; }
        public TimeSpan TotalTime { get; set; }

        public bool HasCorrelationId
        {
            get { return (!string.IsNullOrEmpty(this.CorrelationId) && this.CorrelationId.Length > 0); }
        }

        public InstallationStep(string name)
        {
            Name = name;
            State = InstallationState.NotExecuted;
            Details = new List<InstallationStep>();
            // The start time is the moment of construction, so CompleteStep measures from
            // creation.
            StartTime = DateTime.Now;
        }

        /// <summary>
        /// Marks the step completed and takes the time since it started
        /// </summary>
        public void CompleteStep()
        {
            // Sets Completed unconditionally, overwriting any earlier Failure or other state.
            State = InstallationState.Completed;
            TotalTime = DateTime.Now - StartTime;
        }

        public InstallationStep AddDetail(string name)
        {
            InstallationStep retVal = new InstallationStep(name);
            Details.Add(retVal);
            return retVal;
        }

        public void BubbleDetailsState()
        {
            InstallationStep bubbleStep = null;

            // The first Failure wins and stops the scan; otherwise the first SuccessWithInfo is
            // taken. Children [Success, SuccessWithInfo "warn", Failure "x"] give the parent
            // Failure with message "x".
            foreach (InstallationStep step in Details)
            {
                if (step.State == InstallationState.Failure)
                {
                    bubbleStep = step;
                    break;
                }
                else if (bubbleStep == null && step.State == InstallationState.SuccessWithInfo)
                {
                    bubbleStep = step;
                }
            }

            if (bubbleStep != null)
            {
                State = bubbleStep.State;
                Message = bubbleStep.Message;
            }
            else
            {
                // Children in any other state, or no children at all, give Success, and the
                // existing Message is left unchanged.
                State = InstallationState.Success;
            }
        }


    }
}
