/*
 * Makes sure each domain has the five working folders under gem\<domain> in the server directory.
 * Only missing folders are created, and each one created is logged, so running the action again
 * changes nothing.
 */
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>Creates the directories (kataloger) the Gem/XFiles server works in, for each domain.</summary>
    public class GemKatalogerAction : BaseAction, IAction
    {
        private static readonly string[] Kataloger = { "in", "out", "arkiv", "temp", "log" };

        public GemKatalogerAction(IInstallContext installContext) : base(installContext)
        {
        }

        public string Description => "Creating Gem directories";

        public bool ShouldBeAdded() => true;

        protected override void Run()
        {
            foreach (var domain in InstallationParameters.DomainNames)
            {
                foreach (var katalog in Kataloger)
                {
                    // For a domain A this gives ServerDirectory\gem\A\in, then out, arkiv, temp
                    // and log beside it.
                    var directory = Path.Combine(InstallContext.ServerDirectory, "gem", domain, katalog);
                    if (!Os.Directory.Exists(directory))
                    {
                        Os.Directory.CreateDirectory(directory);
                        Log.TraceMsg(LogEventType.Information, "Created {0}", directory);
                    }
                }
            }
        }
    }
}
