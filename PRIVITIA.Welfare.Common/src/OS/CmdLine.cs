/*
 * Parses command-line switches of the form "-name value" into registered parameter objects, checks
 * required and dependent switches, fills in defaults and builds a help listing. A caller creates a
 * CmdLine, registers CmdLineParameter, CmdLineBool or CmdLineString objects, then calls Parse.
 * Afterwards each parameter's Exists and Value describe the outcome, and Parse returns the
 * arguments that were not switches. Every syntax or validation problem surfaces as a
 * CmdLineException. State lives in the parameter objects, so a second Parse over the same objects
 * sees switches already marked as given.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Exception thrown when the command line parameters are invalid.
    /// </summary>
    public class CmdLineException : Exception
    {
        #region Constructors (2) 

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineException" /> class.
        /// </summary>
        /// <param name="parameter">The parameter associated with this error.</param>
        /// <param name="message">The message with details about the parameter error.</param>
        public CmdLineException(string parameter, string message)
            : base(string.Format("Syntax error of parameter -{0}: {1}", parameter, message))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineException" /> class.
        /// </summary>
        /// <param name="message">The message with details.</param>
        public CmdLineException(string message)
            : base(message)
        {
        }

        #endregion Constructors 
    }

    /// <summary>
    /// Summary description for CmdLineParameter.
    /// </summary>
    public class CmdLineParameter
    {
        /// <summary>
        /// Used by CmdLine as the dictionary key. Parse lowercases switches before the lookup, so
        /// only names registered in lowercase can be matched from the command line.
        /// </summary>
        private readonly string _name;
        /// <summary>
        /// Parse checks this directly only when no parent is set. With a parent, the parameter is
        /// required only if the parent was given.
        /// </summary>
        private readonly bool _required;
        private readonly string _helpMessage;
        /// <summary>
        /// Null means there is no default. Parse applies a non-null default through SetValue, so
        /// the default goes through the same validation as a typed value.
        /// </summary>
        private readonly string _defaultValue;
        /// <summary>
        /// Set by SetValue and never cleared, so it also becomes true when Parse applies a default.
        /// </summary>
        private bool _exists;
        /// <summary>
        /// Starts empty instead of null, so an unsupplied parameter without a default reads as "".
        /// </summary>
        private string _value = "";
        /// <summary>
        /// The parameter whose presence makes this one required. It must be registered in the same
        /// CmdLine, because Parse looks it up there by name.
        /// </summary>
        private readonly CmdLineParameter _parentParameter;

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineParameter" /> class.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="required">If the parameter is required.</param>
        /// <param name="helpMessage">The message shown to the user.</param>
        /// <param name="parentParameter">The CmdLineParameter that requires this parameter.</param>
        public CmdLineParameter(string name, bool required, string helpMessage, CmdLineParameter parentParameter = null)
        {
            _name = name;
            _required = required;
            _helpMessage = helpMessage;
            // This overload never has a default, so Parse's default step skips these parameters.
            _defaultValue = null;
            _parentParameter = parentParameter;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineParameter" /> class.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="defaultValue">The value assigned if the parameter is not found.</param>
        /// <param name="helpMessage">The help message.</param>
        /// <param name="parentParameter">The CmdLineParameter that requires this parameter.</param>
        public CmdLineParameter(string name, string defaultValue, string helpMessage, CmdLineParameter parentParameter = null)
        {
            _name = name;
            // A parameter with a default is never required, because the default covers a missing
            // switch.
            _required = false;
            _helpMessage = helpMessage;
            _defaultValue = defaultValue;
            _parentParameter = parentParameter;
        }

        /// <summary>
        /// Sets the value of the parameter.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public virtual void SetValue(string value)
        {
            // No validation happens here; subclasses check the text before or after calling this.
            // An empty string arrives when a switch is followed by another switch or by nothing.
            _value = value;
            _exists = true;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public string DefaultValue
        {
            get { return _defaultValue; }
        }

        /// <summary>
        /// Gets the message of the parameter.
        /// </summary>
        /// <value>The help.</value>
        public string Help
        {
            get { return _helpMessage; }
        }

        /// <summary>
        /// Gets a value indicating whether the parameter was give.
        /// </summary>
        /// <value><c>true</c> if exists; otherwise, <c>false</c>.</value>
        public bool Exists
        {
            get { return _exists; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CmdLineParameter" /> is required.
        /// </summary>
        /// <value><c>true</c> if required; otherwise, <c>false</c>.</value>
        public bool Required
        {
            get { return _required; }
        }

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets the parent parameter.
        /// </summary>
        public CmdLineParameter ParentParameter
        {
            get { return _parentParameter; }
        }

        /// <summary>
        /// Gets or sets a value to indicate whether Hidden is to be shown in the helpscreen.
        /// </summary>
        public bool Hidden { get; set; }
    }

    /// <summary>
    /// Summary description for CmdLineBool.
    /// </summary>
    public class CmdLineBool : CmdLineParameter
    {
        /// <summary>
        /// Kept apart from the base string value, which still holds the raw text. The new Value
        /// property below hides the base one, so what a caller sees depends on the static type it
        /// uses.
        /// </summary>
        private bool _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineBool" /> class.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="required">If the parameter is required.</param>
        /// <param name="helpMessage">The message shown to the user.</param>
        /// <param name="parentParameter">The CmdLineParameter that requires this parameter.</param>
        public CmdLineBool(string name, bool required, string helpMessage, CmdLineParameter parentParameter = null)
            : base(name, required, helpMessage, parentParameter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineBool" /> class.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="defaultValue">The value assigned if the parameter is not found.</param>
        /// <param name="helpMessage">The help message.</param>
        /// <param name="parentParameter">The CmdLineParameter that requires this parameter.</param>
        public CmdLineBool(string name, string defaultValue, string helpMessage, CmdLineParameter parentParameter = null)
            : base(name, defaultValue, helpMessage, parentParameter)
        {
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value as a string.</param>
        public sealed override void SetValue(string value)
        {
            // Runs before the conversion, so Exists becomes true and the raw text is stored even
            // when the conversion then throws.
            base.SetValue(value);

            bool boolValue;

            try
            {
                // Convert.ToBoolean accepts only "True" or "False" in any letter case, with
                // surrounding white space allowed. An empty string, as produced by a switch given
                // without a value, fails. A boolean switch therefore needs an explicit value such
                // as "-verbose true".
                boolValue = Convert.ToBoolean(value);
            }

            catch (Exception)
            {
                // Every conversion error, whatever its type, is reported as this one syntax error
                // for the parameter.
                throw new CmdLineException(Name, "Value is not a boolean.");
            }

            _value = boolValue;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public new bool Value
        {
            // Stays false until SetValue succeeds, which includes a switch that was never given
            // and has no default.
            get { return _value; }
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="CmdLineBool"/> to <see cref="bool"/>.
        /// </summary>
        /// <param name="s">The <see cref="CmdLineBool"/> instance.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator bool(CmdLineBool s)
        {
            // Returns the converted flag, so a CmdLineBool can be used directly as a condition.
            return s.Value;
        }
    }

    /// <summary>
    /// Summary description for CmdLineString.
    /// </summary>
    public class CmdLineString : CmdLineParameter
    {
        /// <summary>
        /// Null means any value is accepted. Otherwise only the listed values are allowed, compared
        /// without regard to letter case.
        /// </summary>
        private readonly string[] _allowedValues;

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineString" /> class.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="required">If the parameter is required.</param>
        /// <param name="helpMessage">The message shown to the user.</param>
        /// <param name="parentParameter">The CmdLineParameter that requires this parameter.</param>
        public CmdLineString(string name, bool required, string helpMessage, CmdLineParameter parentParameter = null)
            : base(name, required, helpMessage, parentParameter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineString" /> class.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="defaultValue">The value assigned if the parameter is not found.</param>
        /// <param name="helpMessage">The help message.</param>
        /// <param name="parentParameter">The CmdLineParameter that requires this parameter.</param>
        public CmdLineString(string name, string defaultValue, string helpMessage, CmdLineParameter parentParameter = null)
            : base(name, defaultValue, helpMessage, parentParameter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineString" /> class.
        /// </summary>
        /// <param name="name">>The name of the parameter.</param>
        /// <param name="required">If the parameter is required.</param>
        /// <param name="helpMessage">The message shown to the user.</param>
        /// <param name="allowedValues">An array of the values allowed.</param>
        /// <param name="parentParameter">The CmdLineParameter that requires this parameter.</param>
        public CmdLineString(string name, bool required, string helpMessage, string[] allowedValues, CmdLineParameter parentParameter = null)
            : base(name, required, helpMessage, parentParameter)
        {
            _allowedValues = allowedValues;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmdLineString" /> class.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="defaultValue">The value assigned if the parameter is not found.</param>
        /// <param name="helpMessage">The help message.</param>
        /// <param name="allowedValues">An array of the values allowed.</param>
        /// <param name="parentParameter">The CmdLineParameter that requires this parameter.</param>
        public CmdLineString(string name, string defaultValue, string helpMessage, string[] allowedValues, CmdLineParameter parentParameter = null)
            : base(name, defaultValue, helpMessage, parentParameter)
        {
            _allowedValues = allowedValues;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value as a string.</param>
        public override void SetValue(string value)
        {
            // Example: with allowed values {"Fast","Slow"}, "fast" passes and is stored as "fast",
            // not "Fast". "medium" throws before anything is stored, so Exists stays false. An
            // empty value from a bare switch is rejected unless "" is in the list.
            if (_allowedValues != null && !_allowedValues.Contains(value, StringComparer.OrdinalIgnoreCase))
            {
                throw new CmdLineException(
                    string.Format("Paramter value '{0}' set is not allowed on parameter '{1}'",
                    value, Name));
            }

            // Reached only after the check, unlike CmdLineBool, which stores the text before
            // validating it.
            base.SetValue(value);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="CmdLineString"/> to <see cref="string"/>.
        /// </summary>
        /// <param name="s">The <see cref="CmdLineString"/> instance.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator string(CmdLineString s)
        {
            // Returns the base string Value, so an unsupplied parameter without a default converts
            // to "".
            return s.Value;
        }
    }

    /// <summary>
    /// Command line parameter parser.
    /// </summary>
    public class CmdLine
    {
        /// <summary>
        /// Keyed by the name given at registration, using the default case-sensitive string
        /// comparer.
        /// </summary>
        private readonly Dictionary<string, CmdLineParameter> _parameters = new Dictionary<string, CmdLineParameter>();

        /// <summary>
        /// Gets the parameter with the specified name.
        /// </summary>
        /// <value>The <see cref="CmdLineParameter"/> with the specified name.</value>
        public CmdLineParameter this[string name]
        {
            get
            {
                // Checked explicitly so that an unknown name raises CmdLineException instead of
                // KeyNotFoundException.
                if (!_parameters.ContainsKey(name))
                {
                    throw new CmdLineException(name, "Not a registered parameter.");
                }

                return _parameters[name];
            }
        }

        /// <summary>
        /// Registers the parameter into the parser.
        /// </summary>
        /// <param name="parameter">The parameter to register.</param>
        public void RegisterParameter(CmdLineParameter parameter)
        {
            // Duplicate names are rejected, so each name maps to exactly one parameter.
            if (_parameters.ContainsKey(parameter.Name))
            {
                throw new CmdLineException(parameter.Name, "Parameter is already registered.");
            }

            _parameters.Add(parameter.Name, parameter);
        }

        /// <summary>
        /// Registers the parameter into the parser.
        /// </summary>
        /// <param name="parameters">Array of parameters.</param>
        public void RegisterParameter(CmdLineParameter[] parameters)
        {
            // Registers in array order. If a name repeats, the parameters before it stay
            // registered when the exception is thrown.
            foreach (var param in parameters)
            {
                RegisterParameter(param);
            }
        }

        /// <summary>
        /// Parses the specified arguments.
        /// </summary>
        /// <param name="args">The passed arguments.</param>
        /// <returns>A array of leftover values.</returns>
        public string[] Parse(string[] args)
        {
            // The loop body advances i: by one for a plain argument, and by one or two for a
            // switch, depending on whether a value was consumed.
            int i = 0;
            var extraneous = new List<string>();

            while (i < args.Length)
            {
                // A switch is any argument longer than one character that starts with '-'. A lone
                // "-" is treated as an extra argument.
                if (args[i].Length > 1 && args[i][0] == '-')
                {
                    // The leading '-' is dropped and the rest lowercased, so "-Mode" and "-mode"
                    // name the same parameter.
                    string parameterName = args[i].Substring(1, args[i].Length - 1).ToLower();
                    string parameterValue = "";
                    i++;

                    if (i < args.Length)
                    {
                        // The next argument is taken as the value unless it begins with '-'. An
                        // empty-string argument is taken as an empty value. A value therefore
                        // cannot start with '-': "-offset -5" gives offset the value "" and then
                        // treats "-5" as a switch named "5".
                        if (args[i].Length <= 0 || args[i][0] != '-')
                        {
                            parameterValue = args[i];
                            i++;
                        }
                    }

                    // Unknown switches raise an error instead of being passed through as extras.
                    if (!_parameters.ContainsKey(parameterName))
                    {
                        throw new CmdLineException(parameterName, "Parameter is not allowed.");
                    }

                    // Checked before SetValue, so a repeated switch is rejected instead of
                    // overwriting the first value.
                    if (_parameters[parameterName].Exists)
                    {
                        throw new CmdLineException(parameterName, "Parameter is specified more than once.");
                    }

                    _parameters[parameterName].SetValue(parameterValue);
                }

                else
                {
                    // Trace: args {"-Mode", "fast", "in.txt", "-v", "true"} set mode to "fast" and
                    // v to "true", and Parse returns {"in.txt"}.
                    extraneous.Add(args[i]);
                    i++;
                }
            }

            // Runs after all arguments are read, so the order of switches on the command line does
            // not matter. Only top-level required parameters are checked here.
            foreach (string parameterKey in _parameters.Keys)
            {
                if (_parameters[parameterKey].Required && !_parameters[parameterKey].Exists && _parameters[parameterKey].ParentParameter == null)
                {
                    throw new CmdLineException(parameterKey, "Required parameter is not found.");
                }
            }

            // A required child is enforced only when its parent was given.
            foreach (CmdLineParameter child in _parameters.Values.Where(p => p.Required && p.ParentParameter != null))
            {
                if (_parameters[child.ParentParameter.Name].Exists && !child.Exists)
                {
                    throw new CmdLineException(child.Name, "Required parameter is not found.");
                }
            }

            // Defaults are applied last, after the required checks, so a default never stands in
            // for a missing required parameter. Applying a default marks the parameter as existing
            // and runs its validation; for example, a CmdLineBool default of "yes" throws here.
            // SetValue changes parameter objects, not the dictionary, so the lazy Where over Keys
            // is safe to iterate while defaults are set.
            foreach (string parameterKey in _parameters.Keys.Where(key => !_parameters[key].Exists && _parameters[key].DefaultValue != null))
            {
                _parameters[parameterKey].SetValue(_parameters[parameterKey].DefaultValue);
            }

            return extraneous.ToArray();
        }

        /// <summary>
        /// Builds a string with descriptions about each parameter registered.
        /// </summary>
        /// <returns>Returns the help screen with descriptions about each parameter registered.</returns>
        public string HelpScreen()
        {
            // Width of the longest registered name, hidden parameters included. The extra 0 keeps
            // Max from throwing on an empty dictionary.
            var longest = _parameters.Keys.Select(key => key.Length).Concat(new[] { 0 }).Max();

            var help = new StringBuilder();
            help.Append("\nParameters:\n\n");

            foreach (var param in _parameters.Values)
            {
                // Hidden parameters are still parsed normally; they are only left out of this
                // listing.
                if (param.Hidden)
                {
                    continue;
                }

                var paramHelp = string.Format("-{0}", param.Name);
                // Pads "-name" to longest + 3 characters. Example: the names "mode" and "verbose"
                // give longest 7, so "-mode" gets five spaces and "-verbose" two, and both help
                // texts start at column 10.
                while (paramHelp.Length < longest + 3)
                {
                    paramHelp += " ";
                }

                help.AppendFormat("{0}{1}\n", paramHelp, param.Help);
            }

            return help.ToString();
        }
    }
}
