/*
 * Checks that the given credentials can open a SQL connection and that the user holds the CREATE
 * ANY DATABASE and ALTER ANY LOGIN permissions, which are queried through SqlPermissionHelper.
 * Each failure adds instructions and returns Invalid at once. A thrown exception is reported as a
 * login failure and stored in Exception. The step is Valid only after the connection opens and
 * both permissions are found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class MssqlConnectPrerequisiteStep : BasePrerequisiteStep
    {
        private readonly string _tssDomain;
        private readonly string _server;
        private readonly string _user;
        private readonly string _password;

        public override string Name
        {
            get { return (string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain) + " database credential validation."; }
        }

        public override IEnumerable<string> Dependencies
        {
            get
            {
                return new List<string>
                {
                    $"Ability to connect to database using connection string user id={_user};password=*******;server={_server}",
                    $"Ability to check that user {_user} has CREATE ANY DATABASE and ALTER ANY LOGIN permissions"
                };
            }
        }

        public MssqlConnectPrerequisiteStep(string server, string user, string password, string tssDomain = "")
        {
            _server = server;
            _user = user;
            _password = password;
            _tssDomain = tssDomain;
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            try
            {
                using (var sqlConnection = new SqlConnectionManager(_server, _user, _password))
                {
                    // A connection that did not open is reported as bad settings before any
                    // permission query is made on it.
                    if (sqlConnection.State != ConnectionState.Open)
                    {
                        var domainName = string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain;
                        InstructionList.Add("Failed to log in, please verify that database settings for " + domainName + " is correct.");
                        InstructionList.Add("Current settings for " + domainName + " is server=" + _server + " user=" + _user + " password=******");
                        return PrerequisiteStepStatus.Invalid;
                    }

                    // Both permissions are queried before anything is decided, so the message can
                    // list each missing one instead of stopping at the first.
                    var hasCreateDatabasePermission = SqlPermissionHelper.HasCreateDatabasePermission(sqlConnection);
                    var hasAlterAnyLoginPermission = SqlPermissionHelper.HasAlterAnyLoginPermission(sqlConnection);
                    if (!hasCreateDatabasePermission || !hasAlterAnyLoginPermission)
                    {
                        // The instruction lines read in order: a summary line, one line for each
                        // missing permission, then grant statements the user can run.
                        InstructionList.Add($"User {_user} does not have the required permissions.");
                        if (!hasCreateDatabasePermission)
                        {
                            InstructionList.Add("Missing permission: CREATE DATABASE");
                        }
                        if (!hasAlterAnyLoginPermission)
                        {
                            InstructionList.Add("Missing permission: ALTER ANY LOGIN");
                        }
                        InstructionList.Add("Required permissions can be granted using:");
                        // Both GRANT statements are always listed, even when only one permission
                        // is missing. The user name is wrapped in square brackets to form a SQL
                        // identifier.
                        InstructionList.Add($"GRANT CREATE ANY DATABASE TO [{_user}];");
                        InstructionList.Add($"GRANT ALTER ANY LOGIN TO [{_user}];");
                        return PrerequisiteStepStatus.Invalid;
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch covers opening the connection and both permission queries, so an error
                // in any of them produces the same login-failure text.
                var domainName = string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain;
                InstructionList.Add("Failed to log in, please verify that database settings for " + domainName + " is correct.");
                InstructionList.Add("Current settings for " + domainName + " is server=" + _server + " user=" + _user + " password=******");
                Exception = ex;
                return PrerequisiteStepStatus.Invalid;
            }
            // Reached only when the connection opened and both permission checks returned true.
            return PrerequisiteStepStatus.Valid;
        }
    }
}
