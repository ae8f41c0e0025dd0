using System;
using System.Text;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    /// <summary>
    /// Expands variables in a string.
    /// Currently used for MIB config file path names that can have variables in them.
    /// This action runs .NET code, unlike the ExpandVariables action used for Windows Services, Admin and ClusterFw batch files
    /// </summary>
    public class VariableExpandAction
    {
        
        public delegate string GetVariableDelegate(string variable);

        private readonly GetVariableDelegate _getVariable;

        public VariableExpandAction(GetVariableDelegate getVariable)
        {
            _getVariable = getVariable;
        }

        /// <summary>
        ///     Expands variables in a string value.
        /// </summary>
        public string Expand(string value)
        {
            if (value.IndexOf('[') == -1 || value.IndexOf(']') == -1)
                return value;

            StringBuilder variable = null;
            var buildingVariable = false;
            var stripNext = false;
            var expandedValue = new StringBuilder();
            foreach (var c in value)
            {
                if (stripNext)
                {
                    stripNext = false;
                    expandedValue.Append(c);
                    continue;
                }
                if (c == '\\')
                {
                    stripNext = true;
                    continue;
                }
                if (c == '[')
                {
                    buildingVariable = true;
                    variable = new StringBuilder();
                    continue;
                }
                if (buildingVariable)
                {
                    if (c == ']')
                    {
                        buildingVariable = false;
                        var variableValue = _getVariable(variable.ToString());
                        expandedValue.Append(variableValue);
                        continue;
                    }
                    variable.Append(c);
                }
                else
                {
                    expandedValue.Append(c);
                }
            }
            return expandedValue.ToString();
        }
    }
    
    
}
