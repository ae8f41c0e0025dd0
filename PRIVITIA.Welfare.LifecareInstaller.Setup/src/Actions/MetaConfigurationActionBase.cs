/*
 * Template for actions that store configuration in meta. Subclasses supply key declarations as
 * script text, system-wide values and per-domain values. Run applies them in that order, so keys
 * are imported before any values are written. System values go through the writer for "*". Each
 * domain's values go through a writer for that domain's meta domain. Each writer is flushed once,
 * after all its values are added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1;
using PRIVITIA.Welfare.Common.Meta;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Saves a piece of configuration in meta: declares its keys (MetaKeys, AddMetaKey lines of a meta script,
    /// imported into the system domain), then writes the system values globally and each domain's values into
    /// that domain's meta domain.
    /// </summary>
    public abstract class MetaConfigurationActionBase : BaseAction
    {
        private readonly string _name;

        protected MetaConfigurationActionBase(IInstallContext installContext, string name) : base(installContext)
        {
            _name = name;
        }

        protected abstract string MetaKeys { get; }

        protected abstract Dictionary<string, IEnumerable<KeyValuePair<string, string>>> DomainMetaValues { get; }

        protected abstract IEnumerable<KeyValuePair<string, string>> SystemMetaValues { get; }

        public virtual bool ShouldBeAdded() => true;

        protected override void Run()
        {
            Log.TraceMsg(LogEventType.Information, "Saving {0}", _name);

            // Blank key text skips the import. Otherwise the text is read as a script from memory
            // and imported into the system domain with a new execution context.
            if (!string.IsNullOrWhiteSpace(MetaKeys))
            {
                new CommandProcessor(new ExecutionContext()).Import(ConfigurationManager.SystemDomainId, new StringReader(MetaKeys), true);
            }

            // A null sequence counts as empty. ToList stops the subclass's sequence from being
            // enumerated twice.
            var systemValues = SystemMetaValues?.ToList() ?? new List<KeyValuePair<string, string>>();
            if (systemValues.Any())
            {
                var writer = InstallContext.ConfigurationManager.GetWriter("*");
                foreach (var value in systemValues)
                {
                    // Every value is written unversioned, with the same "*-*" first argument.
                    writer.AddValue("*-*", State.NotVersioned, value.Key, value.Value);
                }
                writer.Flush();
            }

            // The dictionary keys are domain names, and each is mapped to its meta domain before a
            // writer is requested. A null dictionary writes nothing.
            foreach (var domainValues in DomainMetaValues ?? new Dictionary<string, IEnumerable<KeyValuePair<string, string>>>())
            {
                var writer = InstallContext.ConfigurationManager.GetWriter(InstallationParameters.GetMetaDomain(domainValues.Key));
                foreach (var value in domainValues.Value)
                {
                    writer.AddValue("*-*", State.NotVersioned, value.Key, value.Value);
                }
                writer.Flush();
            }
        }
    }
}
