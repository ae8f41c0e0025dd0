/*
 * Checks the name of a meta domain (or a cloud domain id): letters, digits, '-', '_' and '.', nothing
 * else. The name of a domain already created (Activated) can no longer change, so it is not checked;
 * an empty name is wrong only when the name is required.
 */
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.ValidationRules
{
    public class MetaDomainNameRule : ValidationRule
    {
        private readonly DomainState _domainState;
        private readonly bool _required;

        public MetaDomainNameRule(DomainState domainState, bool required)
        {
            _domainState = domainState;
            _required = required;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (_domainState == DomainState.Activated)
            {
                return ValidationResult.ValidResult;
            }

            var name = value as string;
            if (string.IsNullOrEmpty(name))
            {
                return _required ? new ValidationResult(false, "Required field") : ValidationResult.ValidResult;
            }

            return name.All(IsValidCharacter)
                ? ValidationResult.ValidResult
                : new ValidationResult(false, "Only letters, digits, '-', '_' and '.' are allowed");
        }

        internal static bool IsValidCharacter(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.';
        }
    }
}
