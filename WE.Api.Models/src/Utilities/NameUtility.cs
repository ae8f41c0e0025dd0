namespace WE.Api.Models.Utilities
{
    using System;

    public class NameUtility
    {
        const char CommaSeparator = ',';
        const char SpaceSeparator = ' ';

        /// <summary>
        /// Gets the first name of the user 
        /// </summary>
        /// <param name="name"> The full name of the user with space as the separator</param>
        public static string GetFirstName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            var tmp = name.Trim();
            var commaIndex = tmp.IndexOf(CommaSeparator);
            if (commaIndex != -1)
            {
                tmp = tmp.Substring(commaIndex + 1).TrimStart();
            }
            else
            {
                var spaceIndex = tmp.IndexOf(SpaceSeparator);
                if (spaceIndex != -1)
                {
                    tmp = tmp.Substring(0, spaceIndex);
                }
            }
            return tmp;
        }

        /// <summary>
        /// Gets the last name of the user.
        /// </summary>
        /// <param name="name"> The full name of the user with space as the separator</param>
        public static string GetLastName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            var tmp = name.Trim();
            var commaIndex = tmp.IndexOf(CommaSeparator);
            if (commaIndex != -1)
            {
                tmp = tmp.Substring(0, commaIndex).TrimEnd();
            }
            else
            {
                var spaceIndex = tmp.IndexOf(SpaceSeparator);
                tmp  = spaceIndex != -1 ? tmp.Substring(spaceIndex + 1).TrimStart() : string.Empty;
            }
            return tmp;
        }


        /// <summary>
        /// Return a full name as a string from the first name and the last name in which space is a separator
        /// </summary>
        /// <param name="firstName">The first name of the user </param>
        /// <param name="lastName">The last name of the user</param>
        /// <param name="lastNameFirst">
        /// This is a boolean value to allow the method return the full name with the last name first (format: lastName, firstName):
        /// for instance: John Meowl can be write as Meowl, John if lastNameFirst = true.
        /// By default lastNameFirst = false
        /// </param>
        public static string ToFullName(string firstName, string lastName, bool lastNameFirst = false)
        {
            if (string.IsNullOrWhiteSpace(firstName) && string.IsNullOrWhiteSpace(lastName))
                return string.Empty;

            if (string.IsNullOrWhiteSpace(firstName))
                return lastName.Trim();

            if (string.IsNullOrWhiteSpace(lastName))
                return firstName.Trim();

            if (!lastNameFirst)
                return $"{firstName.Trim()}{SpaceSeparator}{lastName.Trim()}";

            return $"{lastName.Trim()}{CommaSeparator} {firstName.Trim()}";
        }
    }
}
