/*
 * Holds a display name and an email address, either given directly or parsed from a header-style
 * string with a quoted name and an address in angle brackets. MailIsValid tests the address
 * against a regular expression, while IsValid only requires that a name or an address is present.
 */
using System;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Common.Mail
{
    public class EmailInfo
    {
        private string m_name = null;
        private string m_email = null;
        public bool MailIsValid
        {
            get
            {
                return IsEmail(this.m_email);
            }
        }
        /// <summary>
        /// True when either a name or an address is non-empty; it does not check the address
        /// format.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (string.IsNullOrEmpty(m_name) && String.IsNullOrEmpty(m_email))
                    return false;
                return true;
            }
        }
        public string Name
        {
            get
            {
                return this.m_name;
            }
        }
        public string Email
        {
            get
            {
                return this.m_email;
            }
        }

        public EmailInfo(string emailString)
        {
            // Null or empty input leaves both the name and the address null.
            if (!string.IsNullOrEmpty(emailString))
            {
                try
                {
                    ParseNameAndEmail(emailString);
                }
                catch
                {
                    // If parsing throws, for instance when '>' comes before '<' and the Substring
                    // length turns negative, the whole input is kept as the address.
                    m_email = emailString;
                }
            }
        }

        public EmailInfo(string name, string email)
        {
            this.m_name = name;
            this.m_email = email;
        }

        private void ParseNameAndEmail(string emailString)
        {
            // The quote search starts at index 1 to find the closing quote of a leading quoted
            // name. The bracket searches start after that quote, or at 0 when there is none. For
            // "\"Sales\" <x>", the name is Sales and the address is x.
            int startQuote = emailString.IndexOf("\"", 1);
            int smallerThan = emailString.IndexOf("<", startQuote + 1);
            int greaterThan = emailString.IndexOf(">", startQuote + 1);
            if (smallerThan != -1 && greaterThan != -1)
            {
                m_email = emailString.Substring(smallerThan, greaterThan - smallerThan);
                m_email = m_email.Replace("<", "");
                m_email = m_email.Replace(">", "");
                m_email = m_email.Trim();
                m_name = emailString.Substring(0, smallerThan);
                m_name = m_name.Replace("\"", "");
                m_name = m_name.Trim();
            }
            else
            {
                // Without both brackets, the whole text becomes the address untrimmed, and the
                // name stays null.
                m_email = emailString;
            }

        }

        private bool IsEmail(string mail)
        {
            // Null becomes empty text so the regular expression runs and returns false instead of
            // throwing.
            if (string.IsNullOrEmpty(mail))
                mail = "";

            // Accepts a local part of letters, digits, '_', '-', '.' and '+', then '@', then
            // either dot-separated labels or a bracketed start of three dotted groups of 1 to 3
            // digits. It must end in two or more letters or in 1 to 3 digits, with an optional
            // closing ']'.
            string filter = @"^([a-zA-Z0-9_\-\.\+]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$";
            Regex re = new Regex(filter);

            if (re.IsMatch(mail))
                return true;
            else
                return false;

        }
    }
}
