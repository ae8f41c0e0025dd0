/*
 * An installation.config may name addresses (RegisterVisibleInRuntimeContext) that must be
 * visible to applications running in other runtime contexts (the movable roles: Public, Intranet,
 * Private). Each is recorded in the system domain as
 * Common.Web.RuntimeContext.<context>.Visible.<name> = true, and removed again on uninstall.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1;

namespace WE.Deploy.Actions
{
    public class VisibleInRuntimeContextAction
    {
        private const string KeyFormat = "Common.Web.RuntimeContext.{0}.Visible.{1}";
        private readonly IConfigurationManager _configurationManager;

        public VisibleInRuntimeContextAction(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public void RegisterVisibleInRuntimeContext(List<string> names, List<string> runtimeContexts)
        {
            Write(names, runtimeContexts, (writer, key) => writer.AddValue(State.Hidden, key, bool.TrueString));
        }

        public void RemoveVisibleInRuntimeContext(List<string> names, List<string> runtimeContexts)
        {
            Write(names, runtimeContexts, (writer, key) => writer.RemoveValue(null, key));
        }

        private void Write(List<string> names, List<string> runtimeContexts, System.Action<IConfigurationWriter, string> write)
        {
            if (names.Count == 0 || runtimeContexts.Count == 0 || !_configurationManager.IsInitialized)
            {
                return;
            }

            var writer = _configurationManager.GetWriter(ConfigurationManager.SystemDomainId);
            foreach (var context in runtimeContexts)
            {
                foreach (var name in names)
                {
                    write(writer, string.Format(KeyFormat, ConfigurationItem.SafeKey(context), ConfigurationItem.SafeKey(name)));
                }
            }
            writer.Flush();
        }
    }
}
