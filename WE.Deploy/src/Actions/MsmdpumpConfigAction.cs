/*
 * An application that gives HTTP access to Analysis Services ships msmdpump.ini.sample; it is
 * expanded with the environment's variables (e.g. the OLAP server) into msmdpump.ini.
 */
using System.IO;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    public class MsmdpumpConfigAction
    {
        private const string ConfigName = "msmdpump.ini";
        private readonly VariableAction _variableAction;

        public MsmdpumpConfigAction(IEnvironmentConfigRepository environmentConfigRepository)
        {
            _variableAction = new VariableAction(environmentConfigRepository);
        }

        public void Create(IisAppConfig appConfig)
        {
            var samplePath = Path.Combine(appConfig.PhysicalPath, ConfigName + ".sample");
            if (File.Exists(samplePath))
            {
                File.WriteAllText(Path.Combine(appConfig.PhysicalPath, ConfigName), _variableAction.Expand(File.ReadAllText(samplePath), true));
            }
        }
    }
}
