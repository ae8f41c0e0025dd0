/*
 * Expands [Variable] references in a text with the environment's variables (through 019's
 * VariableExpandAction, which also lets "\" escape the next character). A variable the environment
 * lacks stays as "[Name]" when keepUnknown is set; otherwise the lookup's ArgumentException passes on.
 */
using PRIVITIA.Welfare.LifecareInstaller.Setup.Actions;
using WE.Deploy.DAL;

namespace WE.Deploy.Actions
{
    public class VariableAction
    {
        private readonly IEnvironmentConfigRepository _environmentConfigRepository;

        public VariableAction(IEnvironmentConfigRepository environmentConfigRepository)
        {
            _environmentConfigRepository = environmentConfigRepository;
        }

        public string Expand(string value, bool keepUnknown)
        {
            if (value == null)
            {
                return null;
            }

            var expander = new VariableExpandAction(name =>
                keepUnknown && !_environmentConfigRepository.HaveVariable(name)
                    ? "[" + name + "]"
                    : _environmentConfigRepository.GetVariable(name));
            return expander.Expand(value);
        }
    }
}
