/*
 * Builds a tree of results: Add wraps a child result as a named step holding the child's steps,
 * and folds its status and success into the parent.
 */
using System;
using System.Collections.Generic;

namespace WE.Deploy.Entities
{
    public class OperationalWsResult
    {
        public bool Success { get; set; }
        public string StatusText { get; set; }

        public List<OperationalWsResultStep> Steps { get; private set; }

        public OperationalWsResult()
        {
            Steps = new List<OperationalWsResultStep>();
        }

        public void Add(string name, OperationalWsResult result)
        {
            // Null children are ignored entirely.
            if(result == null)
            {
                return;
            }
            Steps.Add(new OperationalWsResultStep
            {
                Name = name,
                Steps = result.Steps,
                State = result.Success ? OperationalWsResultState.Success : OperationalWsResultState.Failed
            });

            // Each Add overwrites the status, so the last added child's text wins.
            StatusText = result.StatusText;

            // Success starts false, so unless the caller first sets it true this stays false; once
            // false, any later child keeps it false.
            Success = Success && result.Success;
        }
    }

    public class OperationalWsResultStep
    {
        public string CorrelationId { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public DateTime StartTime { get; set; }
        public TimeSpan TotalTime { get; set; }

        public OperationalWsResultState State { get; set; }

        public List<OperationalWsResultStep> Steps { get; set; }
    }
}
