/*
 * Opens a SQL connection with the given credentials and checks that the collation read through
 * SelectCollation equals one chosen by the country code. The result starts as Invalid and becomes
 * Valid only on an exact match. A mismatch, a closed connection and a thrown exception each add
 * instructions instead. Messages use the TSS domain name, or "Core" when that name is blank.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class MssqlCollationPrerequisiteStep : BasePrerequisiteStep
    {
        private readonly string _server;
        private readonly string _user;
        private readonly string _password;
        private readonly string _country;
        private readonly string _tssDomain;

        private string RequiredCollation
        {
            // Only the exact string "no" selects Danish_Norwegian_CI_AS. Equals is case-sensitive,
            // so "NO" or any other country gets Finnish_Swedish_CI_AS.
            get { return !_country.Equals("no") ? "Finnish_Swedish_CI_AS" : "Danish_Norwegian_CI_AS"; }
        }
        public override string Name
        {
            get { return (string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain) + $" database collation validation ({RequiredCollation})."; }
        }

        public override IEnumerable<string> Dependencies
        {
            get { return new List<string> { $"Character and collation on database {_server} is required to be {RequiredCollation}" }; }
        }

        public MssqlCollationPrerequisiteStep(string server, string user, string password, string country, string tssDomain = "")
        {
            _server = server;
            _user = user;
            _password = password;
            _country = country;
            _tssDomain = tssDomain;
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();
            
            // Starts as Invalid so that the mismatch, not-open and exception paths all return it
            // without setting it again.
            var result = PrerequisiteStepStatus.Invalid;
            try
            {
                // The using block disposes the connection manager on every path, including when
                // SelectCollation throws.
                using (var sqlConnection = new SqlConnectionManager(_server, _user, _password))
                {
                    // A connection that is not open but threw no exception is reported the same
                    // way as a login failure.
                    if (sqlConnection.State == System.Data.ConnectionState.Open)
                    {
                        var collation = sqlConnection.SelectCollation();
                        // Ordinary string equality, so the collation must match exactly, including
                        // case.
                        if (collation == RequiredCollation)
                        {
                            result = PrerequisiteStepStatus.Valid;
                        }
                        else
                        {
                            var domainName = string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain;
                            InstructionList.Add("Invalid collation for " + domainName + ", please re-install MSSQL with " + RequiredCollation + " as collation.");
                        }
                    }
                    else
                    {
                        var domainName = string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain;
                        InstructionList.Add("Failed to log in, please verify that database settings for " + domainName + " is correct.");
                        // Shows the server and user so that the settings can be checked, but masks
                        // the password.
                        InstructionList.Add("Current settings for " + domainName + " is server=" + _server + " user=" + _user + " password=******");
                    }
                }
            }
            catch (Exception ex)
            {
                var domainName = string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain;
                InstructionList.Add("Failed to log in, please verify that database settings for " + domainName + " is correct.");
                InstructionList.Add("Current settings for " + domainName + " is server=" + _server + " user=" + _user + " password=******");
                // The exception is kept on the base class for the caller, while the step still
                // returns the Invalid default.
                Exception = ex;
            }
            return result;
        }
    }
}
