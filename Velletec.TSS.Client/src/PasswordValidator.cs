/*
 * Checks a candidate password against logon policy values read from a string dictionary: length
 * bounds, minimum counts of letters and digits, and an optional forbidden-word list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velletec.TSS.Client;

public class PasswordValidator
{
    private bool Administrator { get; }
    private List<string> Forbidden { get; }
    private bool PswForbidden { get; }
    private bool PswHistory { get; }
    private int PswMinNum { get; }
    private int PswMinAlpha { get; }
    private int PswMaxLength { get; }
    private int PswMinLength { get; }

    public PasswordValidator(
        IReadOnlyDictionary<string, string> logonDictionary,
        List<string> forbidden,
        bool administrator)
    {
        // Every key must be present, and the four counts must parse as integers; otherwise
        // construction throws. Any flag value other than "0" turns that option on.
        PswMinLength = int.Parse(logonDictionary["PswMinLength"]);
        PswMaxLength = int.Parse(logonDictionary["PswMaxLength"]);
        PswMinAlpha = int.Parse(logonDictionary["PswMinAlpha"]);
        PswMinNum = int.Parse(logonDictionary["PswMinNum"]);
        PswForbidden = logonDictionary["PswForbidden"] != "0";
        PswHistory = logonDictionary["PswHistory"] != "0";
        Forbidden = forbidden;
        Administrator = administrator;
    }

    public bool Validate(string password)
    {
        // Non-administrators with history enabled get an exception rather than a false result.
        if (!Administrator && PswHistory)
        {
            throw new NotSupportedException("Password history not supported");
        }

        // "Secret1" with bounds 6–10, two letters and one digit passes: length 7, six letters, one
        // digit. Only the upper-cased password is looked up, with case-sensitive Contains.
        return password.Length >= PswMinLength &&
               password.Length <= PswMaxLength &&
               password.Count(char.IsLetter) >= PswMinAlpha &&
               password.Count(char.IsNumber) >= PswMinNum &&
               (!PswForbidden || !Forbidden.Contains(password.ToUpper()));
    }
}
