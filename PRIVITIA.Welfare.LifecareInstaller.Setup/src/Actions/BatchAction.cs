/*
 * Installs batches through DefDeployActionBase, after first making sure the batches directory
 * exists.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class BatchAction : DefDeployActionBase, IAction
    {
        public string Description => "Installing batches";

        public BatchAction(IInstallContext installContext, Uri definitionFileUri)
            : base(installContext, definitionFileUri, DefinitionObjectType.Batch, null, true)
        {
        }

        protected override void Run()
        {
            try
            {
                if (!InstallContext.Os.Directory.Exists(InstallContext.BatchesDirectory))
                {
                    Log.TraceMsg(LogEventType.Information, "Creating batch directory {0}", InstallContext.BatchesDirectory);
                    InstallContext.Os.Directory.CreateDirectory(InstallContext.BatchesDirectory);
                }
            }
            catch (Exception e)
            {
                // A failure to create the directory is only logged, not thrown, so deployment
                // still goes ahead.
                Log.TraceMsg(LogEventType.Error, e, "Failed to create batch directory {0} due to: {1}", InstallContext.BatchesDirectory, e.Message);
            }

            // The base deployment runs whether or not the directory check succeeded.
            base.Run();
        }
    }
}
