/*
 * Builds one fixed Notice-level test item carrying the step's source and passes it to
 * SysLog.SendBulkItems, which forwards it to the dispatcher singleton without going through the
 * dispatcher's Add path and its level check. The outcome is recorded both on the step (Succeeded,
 * Messages) and, on failure, on the shared DiagnosticsResult.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.SysLogAgent;
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public class SysLogDiagnosticStep : DiagnosticStep
    {
        private string m_source;
        public SysLogDiagnosticStep(string source)
            : base( source )
        {
            m_source = source;
        }

        public void Execute(ref DiagnosticsResult result)
        {
            this.Description = "Writing to SysLog";
            // The step joins the result before anything is sent, so it is reported whether sending
            // succeeds or throws.
            result.Steps.Add(this);

            SysLogItem item = new SysLogItem();
            List<SysLogItem> items = new List<SysLogItem>();

            item.Facility = Facility.Application;

            item.LogLevel = LogLevel.Notice;
            // ItemID and MessageCount are both zero; every string field below is set to
            // String.Empty so none is left null.
            item.ItemID = 0;
            item.LogTime = DateTime.UtcNow;
            item.Message = "OnPerformDiagnostics";
            item.MessageCount = 0;
            item.Source = m_source;
            item.ActiveActor = String.Empty;
            item.ActiveUser = String.Empty;
            item.AssemblyName = String.Empty;
            item.Content = String.Empty;
            item.ContentType = String.Empty;
            item.CorrelationId = String.Empty;
            item.Domain = String.Empty;
            item.HostName = String.Empty;
            item.SubDomain = String.Empty;

            // A single context entry with empty key and value, so the context array holds one
            // element.
            item.SysLogItemContext = new SysLogItemContext[1];
            SysLogItemContext itemC = new SysLogItemContext();
            itemC.Key = String.Empty;
            itemC.Value = String.Empty;
            item.SysLogItemContext[0] = itemC;
            items.Add( item );
            try
            {
                // The SysLog instance's own source and domain play no part here; SendBulkItems
                // only forwards the list, so the item keeps m_source.
                new SysLog("Configuration Web", ConfigurationManager.SystemDomain).SendBulkItems( items );
                Succeeded = true;
                Messages.Add("Report success, log message written to facility Application from the source " + m_source +" message is \"OnPerformDiagnostics\" and LogLevel is Notice");
            }
            catch (Exception e)
            {
                // A failure here marks the whole diagnostics result as not operational, not only
                // this step.
                result.IsOperational = false;
                Succeeded = false;
                Messages.Add(e.Message);
            }
        }
    }
}
