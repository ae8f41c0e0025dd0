/*
 * Deploys a TSS script package: every .imp script of the unzipped package, its properties
 * expanded with the environment's variables (ImpScriptExpander), is imported by the deploy
 * context's import engine into each of the environment's domains, into the TSS security domain
 * the domain names (PCC.Ciceron.SecurityDomain). Each import is a step of the install result.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    public class TssScriptPackageAction
    {
        private const string SecurityDomainKey = "PCC.Ciceron.SecurityDomain";

        private readonly DeployContext _deployContext;
        private readonly IisAppConfig _appConfig;
        /// <summary>
        /// This is the root of the unzipped package; .imp files are searched in all of its
        /// subfolders.
        /// </summary>
        private readonly string _scriptPath;

        public TssScriptPackageAction(DeployContext deployContext, IisAppConfig appConfig, string scriptPath)
        {
            _deployContext = deployContext;
            _appConfig = appConfig;
            _scriptPath = scriptPath;
        }

        public void Install(DeployResult result)
        {
            // The engine is checked before any script is read or rewritten, so a missing engine
            // throws and leaves the files as unzipped.
            var engine = _deployContext.ImpScriptImportEngine;
            if (engine == null)
            {
                throw new DeployConfigException("No imp script import engine is set for " + _appConfig.ZipName);
            }

            // Scripts are sorted case-insensitively by full path, giving a fixed import order
            // whatever the file system lists. For example, a\01.imp comes before a\02.imp, and
            // A\x.imp before b\x.imp.
            var scripts = Directory.GetFiles(_scriptPath, "*.imp", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.OrdinalIgnoreCase).ToList();
            // Expansion rewrites the files in place once, before any import, so every domain
            // imports the same expanded text.
            ExpandVariables(scripts);

            // The result starts as a success, and any failed import turns it false. A domain
            // without a TSS domain only adds a NotExecuted step and leaves Success unchanged.
            var installResult = new OperationalWsResult { Success = true };
            // There is no early exit: a failed import does not stop the remaining scripts or
            // domains.
            foreach (var domain in _deployContext.EnvironmentDomains)
            {
                if (!_deployContext.ConfigurationManager.GetReader(domain.DomainId).TryGetString(SecurityDomainKey, out var tssDomain))
                {
                    installResult.Steps.Add(new OperationalWsResultStep { Name = domain.DomainId, Message = "No TSS domain configured", State = OperationalWsResultState.NotExecuted });
                    continue;
                }

                foreach (var script in scripts)
                {
                    // The step name holds only the domain and the file name, for example D1:
                    // users.imp. Two scripts with the same name in different folders therefore get
                    // equal step names.
                    var step = new OperationalWsResultStep { Name = domain.DomainId + ": " + Path.GetFileName(script), StartTime = DateTime.Now };
                    try
                    {
                        engine.Import(domain.DomainId, tssDomain, script);
                        step.State = OperationalWsResultState.Success;
                    }
                    catch (Exception ex)
                    {
                        _deployContext.Log?.ReportError("Failed to import " + script + " into " + tssDomain + ": " + ex.Message, ex);
                        // The step keeps the friendly message, while the log above receives the
                        // full exception.
                        step.Message = ExceptionUtil.GetFriendlyMessage(ex);
                        step.State = OperationalWsResultState.Failed;
                        installResult.Success = false;
                    }
                    // Timing is taken after either outcome, so failed steps also carry their
                    // duration.
                    step.TotalTime = DateTime.Now - step.StartTime;
                    installResult.Steps.Add(step);
                }
            }

            // This replaces any earlier InstallResult on the shared result. With no domains, it
            // holds no steps and reports success.
            result.InstallResult = installResult;
        }

        /// <summary>
        /// Encoding.Default is used for both the read and the write, so a file keeps its encoding.
        /// A file is rewritten only when the expander reports a change.
        /// </summary>
        private void ExpandVariables(System.Collections.Generic.IEnumerable<string> scripts)
        {
            var expander = new ImpScriptExpander(_deployContext.EnvironmentConfigRepository);
            foreach (var script in scripts)
            {
                var content = new StringBuilder(File.ReadAllText(script, Encoding.Default));
                if (expander.Expand(content))
                {
                    File.WriteAllText(script, content.ToString(), Encoding.Default);
                }
            }
        }
    }
}
