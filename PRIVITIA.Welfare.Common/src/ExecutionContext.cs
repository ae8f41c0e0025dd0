/*
 * Holds the settings that travel with a piece of work: the configuration domain, principal,
 * culture, UI culture, theme, font size and a string property bag, all stored in read-only fields
 * set by the constructors. Most constructors chain into the four-argument one, which rejects null
 * core values, or into the six-argument one, which also requires a theme and properties. The
 * cloning constructor copies another context and gives the copy its own dictionary. Flags such as
 * AccessibilityMode and ExtendedGUIMode are read from the property bag on each access.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using PRIVITIA.Welfare.Common.Security;

namespace PRIVITIA.Welfare.Common
{
    public class ExecutionContext : IExecutionContext
    {
        private readonly CultureInfo _culture;
        private readonly IConfigurationDomain _domain;
        private readonly string _fontSize;
        private readonly IPrincipal _principal;
        /// <summary>
        /// Most constructors create a new empty dictionary here. The six- and seven-argument
        /// constructors store the caller's dictionary itself, so later changes the caller makes to
        /// it show up in this context.
        /// </summary>
        private readonly Dictionary<string, string> _properties;
        private readonly string _theme;
        private readonly CultureInfo _uiCulture;

        /// <summary>
        /// Default constructor. Sets the default <see cref="IConfigurationDomain"/>, <see cref="IPrincipal"/>, <see cref="CultureInfo"/> and <see cref="CultureInfo"/>.
        /// </summary>
        /// <remarks>
        /// This constructor should be used for normal cases. Use other constructor when a default other than anonymous user is needed.
        /// </remarks>
        public ExecutionContext()
            : this(new GenericConfigurationDomain())
        {
        }

        /// <summary>
        /// Cloning constructor.
        /// </summary>
        public ExecutionContext(IExecutionContext context)
            : this(context.CurrentDomain, context.CurrentPrincipal, context.CurrentCulture, context.CurrentUICulture)
        {
            // Theme and font size are not taken by the chained constructor, so they are assigned
            // here after it has run; they stay null if the source context has none.
            _theme = context.CurrentTheme;
            _fontSize = context.CurrentFontSize;
            // When the source has properties, a new dictionary holding copies of its entries
            // replaces the empty one from the chained constructor, so edits to the clone's bag
            // leave the source unchanged. When the source has none, the empty dictionary stays.
            if (context.Properties != null)
            {
                _properties = new Dictionary<string, string>(context.Properties);
            }
        }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        /// <remarks>
        /// This constructor should be used ONLY for testing purposes!
        /// Use when a default other than anonymous user is needed in testing.
        /// </remarks>
        public ExecutionContext(IConfigurationDomain domain)
            : this(domain, new AnonymousPrincipal(), CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture)
        {
        }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public ExecutionContext(IConfigurationDomain domain, IPrincipal principal, CultureInfo culture, CultureInfo uiCulture)
        {
            if (domain == null)
            {
                // The single-string ArgumentNullException constructor treats its argument as the
                // parameter name, so this text ends up in ParamName.
                throw new ArgumentNullException("ConfigurationDomain not specified");
            }
            if (principal == null)
            {
                throw new ArgumentNullException("Principal not specified");
            }
            if (culture == null)
            {
                throw new ArgumentNullException("Culture not specified");
            }
            if (uiCulture == null)
            {
                throw new ArgumentNullException("UICulture not specified");
            }
            _domain = domain;
            _principal = principal;
            _culture = culture;
            _uiCulture = uiCulture;
            // Starting with an empty dictionary keeps Properties non-null, so the flag getters
            // below can call TryGetValue without a null check.
            _properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public ExecutionContext(IConfigurationDomain domain, IPrincipal principal, CultureInfo culture, CultureInfo uiCulture,
            string theme, string fontSize, Dictionary<string, string> properties)
            : this(domain, principal, culture, uiCulture, theme, properties)
        {
            // The six-argument constructor has already run and checked every other argument, so a
            // null font size is reported only after those checks pass.
            if (fontSize == null)
            {
                throw new ArgumentNullException("FontSize not specified");
            }
            _fontSize = fontSize;
        }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        public ExecutionContext(IConfigurationDomain domain, IPrincipal principal, CultureInfo culture, CultureInfo uiCulture, string theme, Dictionary<string, string> properties)
        {
            // Runs the same checks as the four-argument constructor and adds theme and properties.
            // Contexts built this way therefore always have a non-null theme, while other
            // constructors leave the theme null.
            if (domain == null)
            {
                throw new ArgumentNullException("ConfigurationDomain not specified");
            }
            if (principal == null)
            {
                throw new ArgumentNullException("Principal not specified");
            }
            if (culture == null)
            {
                throw new ArgumentNullException("Culture not specified");
            }
            if (uiCulture == null)
            {
                throw new ArgumentNullException("UICulture not specified");
            }
            if (theme == null)
            {
                throw new ArgumentNullException("Theme not specified");
            }
            if (properties == null)
            {
                throw new ArgumentNullException("Properties not specified");
            }
            _domain = domain;
            _principal = principal;
            _culture = culture;
            _uiCulture = uiCulture;
            _theme = theme;
            // The dictionary is kept by reference, not copied.
            _properties = properties;
        }

        /// <summary>
        /// Overloaded constructor. Use when a default other than anonymous user is needed.
        /// </summary>
        [Obsolete("Use ExecutionContext(IConfigurationDomain...) instead")]
        public ExecutionContext(string domainId, IPrincipal principal, CultureInfo culture)
            : this(domainId, principal, culture, CultureInfo.CurrentUICulture)
        {

        }

        /// <summary>
        /// Overloaded constructor. Use when a default other than anonymous user is needed.
        /// </summary>
        [Obsolete("Use ExecutionContext(IConfigurationDomain...) instead")]
        public ExecutionContext(string domainId, IPrincipal principal, CultureInfo culture, CultureInfo uiCulture)
        {
            // Neither this constructor nor the three-argument one that chains to it checks for
            // nulls, so the principal and cultures may be null here.
            _domain = new GenericConfigurationDomain(domainId);
            _principal = principal;
            _culture = culture;
            _uiCulture = uiCulture;
            _properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// Constructor for testing.
        /// </summary>
        [Obsolete("Use ExecutionContext() instead")]
        public ExecutionContext(string domainId, string userName)
        {
            //For testing a principal for a normal user is created.
            _domain = new GenericConfigurationDomain(domainId);
            // GenericPrincipal built with an empty role array returns false from IsInRole for
            // every role.
            var roles = new string[0];
            _principal = new GenericPrincipal(new GenericIdentity(userName), roles);
            _culture = CultureInfo.CurrentCulture;
            _uiCulture = CultureInfo.CurrentUICulture;
            _properties = new Dictionary<string, string>();
        }

        public string DomainId
        {
            // Delegates to the domain object, which every constructor sets.
            get { return _domain.DomainId; }
        }

        [Obsolete("Use CurrentPrincipal instead")]

        public IPrincipal Principal
        {
            get { return _principal; }
        }

        public bool AccessibilityMode
        {
            get
            {
                string value;
                // A missing key counts as "False". Boolean.Parse accepts "True" or "False" in any
                // letter case and with surrounding whitespace. Any other value, such as "1" or
                // "yes", makes it throw FormatException.
                if (!this.Properties.TryGetValue("AccessibilityMode", out value))
                {
                    value = "False";
                }
                return Boolean.Parse(value);
            }
        }

        public bool ExtendedGUIMode
        {
            get
            {
                string value;
                // Follows the same default and parsing rules as AccessibilityMode, using its own
                // key.
                if (!this.Properties.TryGetValue("ExtendedGUIMode", out value))
                {
                    value = "False";
                }
                return Boolean.Parse(value);
            }
        }
        public IConfigurationDomain CurrentDomain
        {
            get { return _domain; }
        }

        public IPrincipal CurrentPrincipal
        {
            get { return _principal; }
        }

        public CultureInfo CurrentCulture
        {
            get { return _culture; }
        }

        public CultureInfo CurrentUICulture
        {
            get { return _uiCulture; }
        }

        public string CurrentTheme
        {
            // Null unless the context came from the six- or seven-argument constructor, or was
            // cloned from a context that had a theme.
            get { return _theme; }
        }

        public string CurrentFontSize
        {
            // Non-null only when the seven-argument constructor was used, or when cloned from a
            // context that had a font size.
            get { return _fontSize; }
        }

        public Dictionary<string, string> Properties
        {
            // Returns the live dictionary rather than a copy. Entries that callers add or change
            // here directly alter what AccessibilityMode and ExtendedGUIMode return.
            get { return _properties; }
        }
    }
}
