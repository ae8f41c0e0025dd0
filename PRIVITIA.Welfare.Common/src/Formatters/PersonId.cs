/*
 * Validates, normalizes and reformats national person identifiers, choosing the rules on every
 * call from the suffix of the current thread culture name: "-FI", "-NO", and either "-SE" (in
 * IsValid and GetGender) or any other culture (in the remaining methods). IsValid checks length
 * and layout, sends the embedded year, month and day to IsValidDate, then hands the whole id to
 * VerifyCheckDigit. StripTransform yields the compact form that the getters and the SE-style
 * checksum read by fixed position: twelve characters with a four-digit year for SE-style input,
 * eleven characters for NO, and trimmed uppercase text for FI. In several places bad input is
 * reported by returning the text "Illegal format", 0 or an empty string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace PRIVITIA.Welfare.Common.Formatters
{
    /// <summary>
    /// Stores one raw identifier for the instance wrappers. Nothing is cached per culture, so the
    /// same instance can validate differently if the thread culture changes between calls.
    /// </summary>
    public class PersonId
    {
        /// <summary>
        /// Only the member names matter: GetGender returns them through ToString, so callers
        /// receive the text "Undefined", "Male" or "Female".
        /// </summary>
        private enum Gender
        {
            Undefined,
            Male,
            Female
        };

        /// <summary>
        /// Stored untrimmed, exactly as passed in. It is null after the parameterless constructor,
        /// and the culture branches that read it then dereference null.
        /// </summary>
        private string _personId;

        public PersonId()
        {
        }

        public PersonId(String personId)
        {
            this._personId = personId;
        }

        /// <summary>
        /// Applies the thread culture in effect at the time of this call, not the one at
        /// construction.
        /// </summary>
        public bool IsValid()
        {
            return IsValid(_personId);
        }

        /// <summary>
        /// Allows ID of format ddmmyy+/-9999 as well as ddmmyNACC.
        /// </summary>
        /// <param name="personId">ID to be evaluated</param>
        /// <returns>true if ID seems valid, false otherwise.</returns>
        public static bool IsValid(string personId)
        {
            // Remains false for any culture that is not FI, SE or NO, and for FI or SE input of
            // the wrong length.
            bool retVal = false;
            // Matching is on the name suffix only, so both fi-FI and sv-FI take the FI rules.
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                // FI input is read untrimmed at fixed positions: six date digits, a century sign
                // at index 6, then four characters at indexes 7 to 10. Surrounding spaces change
                // the length and fail this test.
                if (personId.Length == 11)
                {
                    retVal = true;
                    string testString = personId.Substring(0, 6);
                    foreach (char c in testString)
                    {
                        if (!Char.IsDigit(c))
                        {
                            retVal = false;
                        }
                    }

                    // The sign chooses the century that is put in front of the two-digit year: "A"
                    // gives 20, "-" gives 19 and "+" gives 18. For example, 010203-... is checked
                    // as year 1903, month 02, day 01, while "+" with year 00 gives 1800, which
                    // IsValidDate rejects because it needs a year above 1800.
                    switch (personId.Substring(6, 1))
                    {
                        case "A":
                            retVal = IsValidDate("20" + personId.Substring(4, 2),
                                personId.Substring(2, 2),
                                personId.Substring(0, 2));
                            break;
                        case "-":
                            retVal = IsValidDate("19" + personId.Substring(4, 2),
                                personId.Substring(2, 2),
                                personId.Substring(0, 2));
                            break;
                        case "+":
                            retVal = IsValidDate("18" + personId.Substring(4, 2),
                                personId.Substring(2, 2),
                                personId.Substring(0, 2));
                            break;
                        // No uppercasing is done in this branch, so a lowercase "a" falls through
                        // to here and fails.
                        default:
                            retVal = false;
                            break;
                    }

                    if (retVal)
                    {
                        string digitsX3plusLetter = personId.Substring(7, 4);
                        // Layout rule for the four trailing characters: index 7 is a digit or 'T',
                        // index 8 is a digit or 'P', index 9 is a digit, and index 10 is a letter
                        // or a digit.
                        if ((!Char.IsDigit(digitsX3plusLetter[0]) && digitsX3plusLetter[0] != 'T')
                            || (!Char.IsDigit(digitsX3plusLetter[1]) && digitsX3plusLetter[1] != 'P')
                            || (!Char.IsDigit(digitsX3plusLetter[2])
                            || !Char.IsLetterOrDigit(digitsX3plusLetter[3])))
                        {
                            retVal = false;
                        }

                        // Unless indexes 7 and 8 are exactly 'T' and 'P', the result is replaced
                        // by VerifyCheckDigit. Only a 'TP' id keeps the outcome of the layout test
                        // above.
                        if (Char.IsDigit(digitsX3plusLetter[0]) || digitsX3plusLetter[0] != 'T'
                            || Char.IsDigit(digitsX3plusLetter[1]) || digitsX3plusLetter[1] != 'P')
                        {
                            retVal = VerifyCheckDigit(personId);
                        }
                    }
                }
            }
            else if (currCulture.Name.EndsWith("-SE"))
            {
                // StripTransform removes '-' and '+' and widens a ten-digit id to twelve
                // characters. Its "Illegal format" text has fourteen characters, so it is rejected
                // by the length test.
                String formattedPersonId = StripTransform(personId);
                if (formattedPersonId.Length == 12)
                {
                    retVal = true;
                    // First 8 digits are birthdate, last 4 require checksum to be evaluated.
                    string testString = formattedPersonId.Substring(0, 8);
                    foreach (char c in testString)
                    {
                        if (!Char.IsDigit(c))
                        {
                            retVal = false;
                            break;
                        }
                    }
                    if (retVal)
                    {
                        // The twelve-character form starts yyyymmdd, so the year is read from
                        // indexes 0 to 3, the month from 4 to 5 and the day from 6 to 7.
                        retVal = IsValidDate(formattedPersonId.Substring(0, 4), formattedPersonId.Substring(4, 2), formattedPersonId.Substring(6, 2));
                    }

                    if (retVal)
                    {
                        string digitsTF = formattedPersonId.Substring(8, 4);
                        // An id ending in "TF" plus two digits is accepted on layout alone, with
                        // no check digit.
                        if (digitsTF[0] == 'T' && digitsTF[1] == 'F')
                        {
                            if (!Char.IsDigit(digitsTF[2]) || !Char.IsDigit(digitsTF[3]))
                            {
                                retVal = false;
                            }
                        }
                        else if (!Char.IsDigit(digitsTF[0]) || !Char.IsDigit(digitsTF[1])
                            || !Char.IsDigit(digitsTF[2]) || !Char.IsDigit(digitsTF[3]))
                        {
                            retVal = false;
                        }
                        else
                        {
                            // Only four plain digits reach the checksum, which reads indexes 2 to
                            // 11 of the twelve-character form.
                            retVal = VerifyCheckDigit(formattedPersonId);
                        }
                    }
                }
            }
            else if (currCulture.Name.EndsWith("-NO"))
            {
                // NO input loses all dashes and is uppercased. Anything that is not then eleven
                // characters comes back as "Illegal format".
                string pid = StripTransform(personId);
                if (pid == "Illegal format")
                {
                    return false;
                }

                //check that length is correct 
                if (pid.Length != 11)
                {
                    return false;
                }

                //check for alphanumeric
                for (int i = 0; i < 9; i++)
                {
                    // Indexes 0 to 8 (the six date digits and three more) must be digits; only the
                    // last two characters may be letters.
                    if (!Char.IsDigit(pid[i]))
                    {
                        return false;
                    }
                }

                //check if last characters are "TF"
                if (Char.IsLetter(pid[9]) || Char.IsLetter(pid[10]))
                {
                    // If either of the last two characters is a letter, both must be "TF", so "1T"
                    // or "T1" fails here.
                    if (!pid.EndsWith("TF"))
                    {
                        return false;
                    }
                }

                //verify birthdate
                string mypid = pid;
                // A first digit above 3 is lowered by 4 in a copy used only for the date test, so
                // an id starting with 41 is checked as day 01. The checksum later still uses the
                // unchanged digits.
                int m1 = int.Parse(pid.Substring(0, 1));
                if (m1 > 3)
                {
                    int m2 = m1 - 4;
                    mypid = m2.ToString() + pid.Substring(1);
                }

                // In the same way, a month tens digit above 3 is lowered by 4, so month 52 is
                // checked as 12.
                int d1 = int.Parse(pid.Substring(2, 1));
                if (d1 > 3)
                {
                    int d2 = d1 - 4;
                    mypid = mypid.Substring(0, 2) + d2.ToString() + mypid.Substring(3);
                }

                // GetYear picks the century from the individual number and returns 0 when no range
                // matches; year 0 then fails IsValidDate.
                int year = PersonId.GetYear(mypid);
                if (!IsValidDate(year.ToString(), GetMonth(mypid).ToString(), GetDay(mypid).ToString()))
                { return false; }

                //if "TF" then it is a temporary ID and has passed already
                if (pid.EndsWith("TF"))
                {
                    // Returning here keeps the letters away from the checksum, which parses
                    // indexes 9 and 10 as digits.
                    return true;
                }

                //verify checkdigits
                if (VerifyCheckDigit(pid))
                {
                    return true;
                }

                return false;
            }

            return retVal;
        }

        /// <summary>
        /// Checks the check character or digits for the current culture. Callers validate the
        /// layout first; the NO branch and the other-culture branch parse every character they read
        /// as a digit and expect eleven and twelve characters respectively.
        /// </summary>
        private static bool VerifyCheckDigit(string pid)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                // Holds 31 check characters, indexed by the remainder 0 to 30 computed below.
                string[] symbols = {
            "0","1","2","3","4",
            "5","6","7","8","9",
            "A","B","C","D","E",
            "F","H","J","K","L",
            "M","N","P","R","S",
            "T","U","V","W","X",
            "Y" };

                char[] xs = pid.ToCharArray();
                int i = 0;
                // Only the first six characters are tested here; the loop stops after the sixth.
                foreach (char c in xs)
                {
                    if (!Char.IsDigit(c)) { return false; }
                    i++;
                    if (i > 5)
                    {
                        break;
                    }
                }
                if (!Char.IsDigit(xs[7])) { return false; }
                if (!Char.IsDigit(xs[8])) { return false; }
                if (!Char.IsDigit(xs[9])) { return false; }
                string digitsDDMMYY = pid.Substring(0, 6);
                string digitsX3 = pid.Substring(7, 3);
                // The date digits and the three individual digits form one nine-digit number, at
                // most 999999999, which fits in an int. For 010101-123N, the text 010101123 parses
                // to 10101123, 10101123 mod 31 is 21, and symbols[21] is "N", which matches index
                // 10.
                string datePlusX3 = digitsDDMMYY + digitsX3;
                int datePlusX3int = 0;
                try
                {
                    datePlusX3int = int.Parse(datePlusX3);
                }
                catch
                {
                    return false;
                }
                // The remainder of this non-negative number lies between 0 and 30, which is always
                // a valid index into symbols.
                int rest = (int)Decimal.Remainder(datePlusX3int, 31);
                if (rest > 31) { return false; }
                if (pid.Substring(10, 1) != symbols[rest]) { return false; }

                return true;
            }
            else if (currCulture.Name.EndsWith("-NO"))
            {
                pid = StripTransform(pid);

                //check for valid format
                if (pid == "Illegal format")
                {
                    return false;
                }

                // First check digit: the first nine digits are weighted 3, 7, 6, 1, 8, 9, 4, 5, 2
                // and summed.
                int k1 = int.Parse(pid[0].ToString()) * 3 +
                         int.Parse(pid[1].ToString()) * 7 +
                         int.Parse(pid[2].ToString()) * 6 +
                         int.Parse(pid[3].ToString()) +
                         int.Parse(pid[4].ToString()) * 8 +
                         int.Parse(pid[5].ToString()) * 9 +
                         int.Parse(pid[6].ToString()) * 4 +
                         int.Parse(pid[7].ToString()) * 5 +
                         int.Parse(pid[8].ToString()) * 2;

                // A remainder r becomes 11 - r, or stays 0 when r is 0. A sum of 110 needs check
                // digit 0 and 105 (r = 6) needs 5. A sum of 100 (r = 1) gives 10, which no single
                // digit matches, so such ids always fail.
                int k1r = k1 % 11;
                if (k1r > 0)
                {
                    k1r = 11 - k1r;
                }
                if (int.Parse(pid[9].ToString()) != k1r)
                {
                    return false;
                }

                // The second check digit covers ten digits, including the first check digit, with
                // weights 5, 4, 3, 2, 7, 6, 5, 4, 3, 2 and the same remainder rule.
                int k2 = int.Parse(pid[0].ToString()) * 5 +
                         int.Parse(pid[1].ToString()) * 4 +
                         int.Parse(pid[2].ToString()) * 3 +
                         int.Parse(pid[3].ToString()) * 2 +
                         int.Parse(pid[4].ToString()) * 7 +
                         int.Parse(pid[5].ToString()) * 6 +
                         int.Parse(pid[6].ToString()) * 5 +
                         int.Parse(pid[7].ToString()) * 4 +
                         int.Parse(pid[8].ToString()) * 3 +
                         int.Parse(pid[9].ToString()) * 2;

                int k2r = k2 % 11;
                if (k2r > 0)
                {
                    k2r = 11 - k2r;
                }
                if (int.Parse(pid[10].ToString()) != k2r)
                {
                    return false;
                }

                return true;
            }
            else
            {
                // Other cultures: a digit-sum checksum over indexes 2 to 10 of the
                // twelve-character form, so the century digits are left out; the result is
                // compared with index 11.
                int sum = 0;
                int multiplyer = 2;
                int tmp = 0;
                char[] testString = pid.ToCharArray();

                // Walks from index 10 down to index 2, doubling index 10 and every second digit
                // after it. A product has its own digits added, so 8 doubled gives 16, which
                // counts as 1 + 6 = 7.
                for (int iii = 11; (iii > 2); iii--)
                {

                    tmp = (Convert.ToInt32(testString[iii - 1].ToString()) * multiplyer);
                    sum += (tmp / 10);
                    sum += (tmp % 10);
                    multiplyer = (multiplyer == 2) ? 1 : 2;
                }
                // Only the last digit of the sum counts. For the digits 010101123 at indexes 2 to
                // 10 the sum is 13, which gives 3 and a required check digit of 10 - 3 = 7; a last
                // digit of 0 requires 0.
                if (sum > 9)
                {
                    sum = sum % 10;
                }
                sum = (sum == 0) ? sum : 10 - sum;
                return (Convert.ToInt32(testString[11].ToString()) == sum);

            }
        }


        /// <summary>
        /// Strips the personid of any trasformation symbols. 
        /// </summary>
        /// <returns>Personid without any transformation symbols (- or +)</returns>
        public String StripTransform()
        {
            return StripTransform(this._personId);
        }

        /// <summary>
        /// Personid without any trasformation symbols. 
        /// </summary>
        /// <param name="personId"></param>
        /// <param name="transformedId">The stripped personId</param>
        /// <returns>Stripped personid in out parameter and returns true if valid personid, false otherwise</returns>
        public static bool TryStripTransform(String personId, out string transformedId)
        {
            // Maps "Illegal format" to an empty string and reports success for any non-empty
            // result. FI only trims and uppercases, so any non-blank FI input succeeds.
            transformedId = StripTransform(personId);
            if (transformedId == "Illegal format")
                transformedId = String.Empty;

            return (transformedId.Length > 0);
        }

        /// <summary>
        /// Personid without any trasformation symbols. Keeps yyyymmddNNNN format.
        /// </summary>
        /// <param name="personId">Personid to be stripped</param>
        /// <returns>Stripped personid as string</returns>
        public static String StripTransform(String personId)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                // FI ids are only trimmed and uppercased; no length check happens here.
                return personId.Trim().ToUpper();
            }
            else if (currCulture.Name.EndsWith("-NO"))
            {
                //ddmmyy-xnnnc or ddmmyyxnnnc
                string pid = personId.Trim().ToUpper().Replace("-", "");

                // Eleven characters is the only NO length accepted after the dashes are removed.
                if (pid.Length == 11)
                {
                    return pid;
                }
                else
                {
                    return "Illegal format";
                }
            }
            else
            {
                // The current date supplies the missing century for ten-digit ids, so the result
                // for the same input depends on when the code runs.
                DateTime dt = DateTime.Now;
                string pid = personId.Trim();
                string tmp = "";
                // Every '-' and '+' is removed, not just the first one. The original text is still
                // checked for '+' below.
                pid = pid.Replace("-", "");
                pid = pid.Replace("+", "");
                // Twelve characters are taken to already carry a four-digit year and are returned
                // without further checks.
                if (pid.Length == 12)
                {
                    return pid;
                }

                if (pid.Length != 10)
                {
                    return "Illegal format";
                }

                string yearFragment = pid.Substring(0, 2);

                // The two-digit year is compared as text with the last two digits of the current
                // year. Without '+', a larger year means the previous century; with '+', the
                // century goes back 100 or 200 years. When the current year ends below 85,
                // 850101-1234 becomes 198501011234 and 850101+1234 becomes 188501011234.
                if (personId.IndexOf('+') != -1)
                {
                    if (yearFragment.CompareTo(dt.Year.ToString().Substring(2, 2)) > 0)
                    {
                        dt = dt.AddYears(-200);
                    }
                    else
                    {
                        dt = dt.AddYears(-100);
                    }
                }
                else if (yearFragment.CompareTo(dt.Year.ToString().Substring(2, 2)) > 0)
                {
                    dt = dt.AddYears(-100);
                }

                // Only the first two digits of the adjusted year are used as the century prefix.
                tmp = dt.Year.ToString().Substring(0, 2);

                pid = tmp + pid;
                return pid;
            }

        }

        /// <summary>
        /// Short personid without any trasformation symbols.
        /// </summary>
        /// <param name="personId">Personid to be stripped</param>
        /// <returns>Stripped personid as string</returns>
        public static string ShortStripTransform(string personId)
        {
            // Invalid input gives an empty string here rather than "Illegal format".
            if (IsValid(personId))
            {
                System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                if (currCulture.Name.EndsWith("-FI"))
                {
                    return personId.Trim().ToUpper();
                }
                else if (currCulture.Name.EndsWith("-NO"))
                {
                    return personId.Trim().ToUpper();
                }
                else
                {

                    String retVal = personId;
                    int dashIdx = personId.IndexOf('-');
                    if (dashIdx != -1)
                    {
                        retVal = personId.Remove(dashIdx, 1);
                    }

                    dashIdx = personId.IndexOf('+');
                    if (dashIdx != -1)
                    {
                        retVal = personId.Remove(dashIdx, 1);
                    }

                    // Takes six characters starting ten from the end, which is yymmdd in both
                    // forms. 811218-9876 becomes 8112189876 and yields 811218, and 198112189876
                    // also yields 811218.
                    return retVal.Trim().ToUpper().Substring(retVal.Trim().Length - 10, 6);
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Personid in ddmmyy-xxxx format
        /// </summary>
        /// <returns>Current PersonId in ddmmyy-xxxx format</returns>
        public String DoTransform()
        {
            return DoTransform(this._personId);
        }

        /// <summary>
        /// Personid in short format without transformation symbols
        /// </summary>
        /// <param name="personId">PersonId to be transformed</param>
        /// <returns>PersonId in short format</returns>
        public static string DoTransformShort(string personId)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                // FI input is only uppercased here, not trimmed.
                return personId.ToUpper();
            }

            if (currCulture.Name.EndsWith("-NO"))
            {
                // NO returns the eleven-character form without dashes, or "Illegal format".
                return PersonId.StripTransform(personId);
            }

            StringBuilder sbuilder = new StringBuilder();

            // A twelve-character id loses its century digits, so 198112189876 becomes 8112189876.
            // Any other length is returned unchanged.
            if (personId.Length == 12)
            {
                sbuilder.Append(personId.Substring(2, 6));
                sbuilder.Append(personId.Substring(8, 4));
                personId = sbuilder.ToString();
            }

            return personId;
        }

        /// <summary>
        /// Personid in ddmmyy-xxxx format
        /// </summary>
        /// <param name="personId">PersonId to be transformed</param>
        /// <returns>PersonId in ddmmyy-xxxx format</returns>
        public static string DoTransform(string personId)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                return personId.ToUpper();
            }

            if (currCulture.Name.EndsWith("-NO"))
            {
                // An eleven-character NO id gets a dash after the six date digits, so 01010112345
                // becomes 010101-12345. Other lengths come back only trimmed and uppercased.
                string pid = personId.Trim().ToUpper();
                if (pid.Length == 11)
                {
                    StringBuilder sbuilderNO = new StringBuilder();
                    sbuilderNO.Append(pid.Substring(0, 6));
                    sbuilderNO.Append("-");
                    sbuilderNO.Append(pid.Substring(6, 5));
                    pid = sbuilderNO.ToString();
                }
                return pid;
            }

            StringBuilder sbuilder = new StringBuilder();

            // Only twelve-character input is reshaped; shorter forms are returned as given.
            if (personId.Length == 12)
            {
                sbuilder.Append(personId.Substring(2, 6));

                int year = Convert.ToInt32(personId.Substring(0, 4));
                int month = Convert.ToInt32(personId.Substring(4, 2));
                int day = Convert.ToInt32(personId.Substring(6, 2));

                try
                {
                    // The separator depends on age: '+' once the 100th birthday is on or before
                    // now, otherwise '-'. So 190101011234 becomes 010101+1234.
                    DateTime bdt = new DateTime(year, month, day);
                    bdt = bdt.AddYears(100);
                    if (DateTime.Now >= bdt)
                    {
                        sbuilder.Append("+");
                    }
                    else
                    {
                        sbuilder.Append("-");
                    }

                    sbuilder.Append(personId.Substring(8, 4));
                    personId = sbuilder.ToString();
                }
                catch (FormatException)
                {
                    personId = "Illegal format";
                }
                catch (ArgumentOutOfRangeException)
                {
                    // An impossible date such as month 13 makes the DateTime constructor throw,
                    // and the result becomes "Illegal format".
                    personId = "Illegal format";
                }
            }

            return personId;

        }

        /// <summary>
        /// Verifies that a supplied set of ddmmyy values is a period of real time.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <returns>True if the values represent a real period of time</returns>
        public static bool IsValidDate(String year, String month, String day)
        {
            bool retVal = true;
            try
            {
                // The year must be a number above 1800. A null year converts to 0 and fails, and
                // non-numeric text throws into the outer catch.
                if (Convert.ToInt32(year) > 1800)
                {
                    try
                    {
                        // The DateTime constructor enforces months 1 to 12 and the real length of
                        // each month, so day 29 in month 2 passes for 2000 but not for 1900.
                        DateTime testDate = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month),
                            Convert.ToInt32(day));
                    }
                    catch
                    {
                        retVal = false;
                    }
                }
                else
                {
                    retVal = false;
                }
            }
            catch
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Get year from personid
        /// </summary>
        /// <param name="personId">Personid</param>
        /// <returns>Four digit year</returns>
        public static int GetYear(string personId)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                // FI years come from the sign at index 6, as in IsValid; any other sign gives 0.
                switch (personId.Substring(6, 1))
                {
                    case "A":
                        return Convert.ToInt32("20" + personId.Substring(4, 2));
                    case "-":
                        return Convert.ToInt32("19" + personId.Substring(4, 2));
                    case "+":
                        return Convert.ToInt32("18" + personId.Substring(4, 2));
                    default:
                        return 0;
                }
            }

            if (currCulture.Name.EndsWith("-NO"))
            {
                personId = StripTransform(personId);

                //check for valid format
                if (personId == "Illegal format")
                {
                    return 0;
                }

                // For NO, the two-digit year at indexes 4 and 5 and the three-digit individual
                // number at indexes 6 to 8 together pick the century.
                int m2 = int.Parse(personId.Substring(4, 2));
                int d2 = int.Parse(personId.Substring(6, 3));

                // The ranges are tried in order: 500 to 749 with a year above 54 gives 18yy, 000
                // to 499 gives 19yy, 900 to 999 with a year above 39 gives 19yy, and 500 to 999
                // with a year below 40 gives 20yy. So 612 with 85 gives 1885, 912 with 85 gives
                // 1985, 612 with 30 gives 2030, and 750 with 50 matches none and returns 0.
                if (d2 >= 500 && d2 <= 749 && m2 > 54)
                {
                    return 1800 + m2;
                }

                if (d2 >= 0 && d2 <= 499)
                {
                    return 1900 + m2;
                }

                if (d2 >= 900 && d2 <= 999 && m2 > 39)
                {
                    return 1900 + m2;
                }

                if (d2 >= 500 && d2 <= 999 && m2 < 40)
                {
                    return 2000 + m2;
                }

                return 0;
            }

            // Other cultures take the first four characters of the stripped form; for "Illegal
            // format" this makes Convert.ToInt32 throw.
            return Convert.ToInt32(StripTransform(personId).Substring(0, 4));
        }

        /// <summary>
        /// Gets the year in the personid (short)
        /// </summary>
        /// <param name="personId">Personid</param>
        /// <returns>Two digit year</returns>
        public static int GetShortYear(string personId)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                // FI and NO read the year digits at indexes 4 and 5 of the input as given, without
                // stripping.
                return Convert.ToInt32(personId.Substring(4, 2));
            }

            if (currCulture.Name.EndsWith("-NO"))
            {
                return int.Parse(personId.Substring(4, 2));
            }

            // Other cultures read indexes 2 and 3 of the twelve-character form, which drops the
            // century.
            return Convert.ToInt32(StripTransform(personId).Substring(2, 2));
        }

        /// <summary>
        /// Get month from personid
        /// </summary>
        /// <param name="personId">Personid</param>
        /// <returns>Two digit month</returns>
        public static int GetMonth(string personId)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                return Convert.ToInt32(StripTransform(personId).Substring(2, 2));
            }

            if (currCulture.Name.EndsWith("-NO"))
            {
                // NO reads the month digits at indexes 2 and 3 of the input as they are, without
                // stripping.
                return int.Parse(personId.Substring(2, 2));
            }

            return Convert.ToInt32(StripTransform(personId).Substring(4, 2));
        }

        /// <summary>
        /// Gets the day in personid
        /// </summary>
        /// <param name="personId">Personid</param>
        /// <returns>Two digit day</returns>
        public static int GetDay(string personId)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                return Convert.ToInt32(StripTransform(personId).Substring(0, 2));
            }

            if (currCulture.Name.EndsWith("-NO"))
            {
                return int.Parse(personId.Substring(0, 2));
            }

            return Convert.ToInt32(StripTransform(personId).Substring(6, 2));
        }

        /// <summary>
        /// Gets the short birth date in personid
        /// </summary>
        /// <param name="personId">Personid</param>
        /// <returns>Six digit birth date</returns>
        public static string GetShortBirthDate(string personId)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (currCulture.Name.EndsWith("-FI"))
            {
                // FI and NO take the first six characters of the input, which are the date digits.
                return personId.Substring(0, 6);
            }

            if (currCulture.Name.EndsWith("-NO"))
            {
                return personId.Substring(0, 6);
            }

            // Other cultures drop the century from a twelve-character id. Other lengths are
            // returned whole, including any separator.
            if (personId.Length == 12)
            {
                personId = personId.Substring(2, 6);
            }

            return personId;
        }


        /// <summary>
        /// Gets the gender in personid.
        /// </summary>
        /// <param name="personId">Personid</param>
        /// <returns>Gender string</returns>
        public static string GetGender(string personId)
        {
            System.Globalization.CultureInfo currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Null or empty input, and any culture other than FI, NO or SE, give "Undefined".
            String retVal = Gender.Undefined.ToString();
            if (!string.IsNullOrEmpty(personId))
            {
                if (currCulture.Name.EndsWith("-FI"))
                {
                    if (personId.Length > 9)
                    {
                        // FI: index 9, the last of the three individual digits, decides: odd gives
                        // Male and even gives Female. For 010101-123N the digit 3 gives Male.
                        int ic = Convert.ToInt16(personId.Substring(9, 1));
                        retVal = Gender.Male.ToString();
                        if (ic % 2 == 0)
                        {
                            retVal = Gender.Female.ToString();
                        }
                    }
                    else
                    {
                        retVal = Gender.Undefined.ToString();
                    }
                }
                else if (currCulture.Name.EndsWith("-NO"))
                {
                    if (personId.Length > 8)
                    {
                        // NO: index 8, the last of the three individual digits, with the same odd
                        // and even rule.
                        int ic = Convert.ToInt16(personId.Substring(8, 1));
                        retVal = Gender.Male.ToString();
                        if (ic % 2 == 0)
                        {
                            retVal = Gender.Female.ToString();
                        }
                    }
                    else
                    {
                        retVal = Gender.Undefined.ToString();
                    }
                }
                else if (currCulture.Name.EndsWith("-SE"))
                {
                    if (personId.Length > 10)
                    {
                        // SE: index 10, which in the twelve-character form is the third of the
                        // four trailing digits. A ten-character id is too short and gives
                        // Undefined.
                        int ic = Convert.ToInt16(personId.Substring(10, 1));
                        retVal = Gender.Male.ToString();
                        if (ic % 2 == 0)
                        {
                            retVal = Gender.Female.ToString();
                        }
                    }
                    else
                    {
                        retVal = Gender.Undefined.ToString();
                    }
                }
                else
                {
                    retVal = Gender.Undefined.ToString();
                }
            }
            return retVal;
        }

        public override string ToString()
        {
            // Returns the stored text exactly as passed in, or null if none was given.
            return this._personId;
        }
    }
}
