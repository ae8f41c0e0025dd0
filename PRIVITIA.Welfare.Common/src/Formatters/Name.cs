/*
 * Static helpers that take apart names written as "Last, First", keyed on the first
 * comma-plus-space, and check a name for ASCII digits. A null argument throws
 * NullReferenceException in every method.
 */
using System;

namespace PRIVITIA.Welfare.Common.Formatters
{
    public class Name
    {
        /// <summary>
        /// Retrieves the first name from a string containing both names (LastName, FirstName)
        /// </summary>
        /// <param name="fullName">Concatenated name in the form LastName, FirstName</param>
        /// <returns>First name</returns>
        public static string GetFirstName(string fullName)
        {
            int commaPos;
            commaPos = fullName.IndexOf(", ");
            // Requires text after the separator: "Smith, John" gives "John", while "Smith, " or a
            // string without ", " gives an empty string.
            if (commaPos != -1 && commaPos + 2 < fullName.Length) return fullName.Substring(commaPos + 2);
            return string.Empty;
        }

        public static string GetLastName(string fullName)
        {
            int commaPos;
            commaPos = fullName.IndexOf(", ");
            // Unlike Split, a string without ", " comes back whole as the last name.
            if (commaPos != -1) return fullName.Substring(0, commaPos);
            return fullName;
        }
        /// <summary>
        /// Split Lastname, Firstname to individual parts
        /// </summary>
        /// <param name="fullName">Full name</param>
        public static bool Split(string fullName, ref string firstName, ref string lastName)
        {
            int commaPos;
            commaPos = fullName.IndexOf(", ");

            // Without the separator, both outputs are cleared and false is returned.
            if (commaPos != -1)
            {
                lastName = fullName.Substring(0, commaPos);
                commaPos += 2;
                if (fullName.Length > commaPos)
                {
                    firstName = fullName.Substring(commaPos);
                }
                else
                {
                    firstName = string.Empty;
                }
            }
            else
            {
                firstName = string.Empty;
                lastName = string.Empty;
                return false;
            }
            // True only when both parts are non-empty. "Smith, " still sets lastName to "Smith"
            // but returns false, and ", John" sets firstName but returns false.
            return (firstName.Length > 0 && lastName.Length > 0);
        }

        /// <summary>
        /// validate that name does not contain digits,  condition 441688
        /// </summary>
        public static bool ValidateName(string name)
        {
            // Only the ASCII digits 0 to 9 are rejected, and an empty string passes.
            if (name.Contains("0") ||
                name.Contains("1") ||
                name.Contains("2") ||
                name.Contains("3") ||
                name.Contains("4") ||
                name.Contains("5") ||
                name.Contains("6") ||
                name.Contains("7") ||
                name.Contains("8") ||
                name.Contains("9"))
                return false;
            else
                return true;
        }

    }
}
