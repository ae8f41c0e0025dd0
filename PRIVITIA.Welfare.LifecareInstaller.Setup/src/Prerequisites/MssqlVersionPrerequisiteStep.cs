/*
 * Checks that a SQL Server instance, reached with the given server, user and password, reports a
 * version at or above a fixed minimum. OnValidate opens a connection through SqlConnectionManager,
 * reads the version and hands it to IsRunningCorrectVersion; when the check fails it fills
 * InstructionList, using GetFriendlyVersion to show the minimum. A blank tssDomain labels the
 * check as the core database; otherwise the domain name is used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVITIA.Welfare.Common.Data.Sql;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class MssqlVersionPrerequisiteStep : BasePrerequisiteStep
    {
        /// <summary>
        /// Minimum version string that the server's reported version is compared against; it is
        /// also shown raw in the failure message.
        /// </summary>
        private const string SqlServer2019 = "15.0.2000.5";

        private readonly string _tssDomain;
        private readonly string _server;
        private readonly string _user;
        private readonly string _password;
        private readonly string _minDatabaseVersion;

        public override string Name => $"{(string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain)} database version validation ({_minDatabaseVersion}).";
        public override IEnumerable<string> Dependencies => new List<string> { $"Version on database {_server} is required to be at least {_minDatabaseVersion}" };

        public MssqlVersionPrerequisiteStep(string server, string user, string password, IInstallationParameters installationParameters, string tssDomain = "")
        {
            _server = server;
            _user = user;
            _password = password;
            _tssDomain = tssDomain;
            _minDatabaseVersion = SqlServer2019;
        }

        /// <summary>
        /// Status starts as Invalid and becomes Valid only when the connection is open and the
        /// version check passes, so a closed connection and a thrown exception both end as Invalid.
        /// </summary>
        protected override PrerequisiteStepStatus OnValidate()
        {
            InstructionList.Clear();

            var status = PrerequisiteStepStatus.Invalid;

            try
            {
                using (var sqlConnectionManager = new SqlConnectionManager(_server, _user, _password))
                {
                    if (sqlConnectionManager.State == ConnectionState.Open)
                    {
                        var version = sqlConnectionManager.SelectVersion();

                        if (IsRunningCorrectVersion(version))
                        {
                            status = PrerequisiteStepStatus.Valid;
                        }
                        else
                        {
                            InstructionList.Add("You have a Microsoft SQL Server version that is not supported." + Environment.NewLine + "Please install " + GetFriendlyVersion(_minDatabaseVersion) + " or newer.");
                        }
                    }
                    else
                    {
                        var database = string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain;

                        InstructionList.Add($"Failed to log in, please verify that database settings for {database} is correct.");
                        // The password is masked in the instruction text, while the server and
                        // user are shown as configured.
                        InstructionList.Add($"Current settings for {database} is server={_server} user={_user} password=******");
                    }
                }
            }
            catch (Exception ex)
            {
                var database = string.IsNullOrWhiteSpace(_tssDomain) ? "Core" : _tssDomain;

                InstructionList.Add($"Failed to log in, please verify that database settings for {database} is correct.");
                InstructionList.Add($"Current settings for {database} is server={_server} user={_user} password=******");

                // The login instructions are the same as in the closed-connection branch; the
                // exception itself is kept in Exception for the report.
                Exception = ex;
            }

            return status;
        }

        /// <summary>
        /// Passes only when the minimum is non-blank and Compare(minimum, actual) returns zero or
        /// less, so a blank minimum always fails.
        /// </summary>
        private bool IsRunningCorrectVersion(string myVersion)
        {
            return !string.IsNullOrWhiteSpace(_minDatabaseVersion) && (SqlDatabaseVersionUtil.Compare(_minDatabaseVersion, myVersion) <= 0);
        }

        private static string GetFriendlyVersion(string version)
        {
            return SqlDatabaseVersionUtil.ToFriendlyVersion(version) + " (" + version + ")";
        }
    }
}
