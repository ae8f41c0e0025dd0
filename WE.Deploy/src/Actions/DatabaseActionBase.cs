/*
 * Base class for database actions that holds the shared argument keys for SQL source, username and
 * password. It checks arguments taken from a QueryString or passed as strings and turns the
 * username and password into a SqlCredential.
 */
using System;
using System.Security;
using PRIVITIA.Welfare.Common;
using Microsoft.Data.SqlClient;
using WE.Deploy.DAL;

namespace WE.Deploy.Actions
{
	public class DatabaseActionBase
	{
		protected const string SqlSourceKey = "sqlSource";
		protected const string SqlUsernameKey = "sqlUsername";
		protected const string SqlPasswordKey = "sqlPassword";


		protected IDatabaseRepository DatabaseRepository;


		/// <summary>
		/// The domain defaults to "*", which the error message treats as the system domain, so an
		/// explicitly empty or whitespace domain throws ArgumentException.
		/// </summary>
		protected static void ValidateArgumentsAndDomain(QueryString arguments, string domain = "*")
		{
			ValidateArgumentsAndDomain(arguments[SqlSourceKey], arguments[SqlUsernameKey], arguments[SqlPasswordKey], domain);
		}


		protected static void ValidateArgumentsAndDomain(string sqlSource, string sqlUsername, string sqlPassword, string domain = "*")
		{
			if (string.IsNullOrWhiteSpace(domain))
			{
				throw new ArgumentException("Domain can't be empty, for system domain omit argument.");
			}


			// Only emptiness is checked here; nothing connects to the source.
			if (!ValidateArguments(sqlSource, sqlUsername, sqlPassword))
			{
				throw new ArgumentException("Arguments does not contain sql credentials.");
			}
		}


		protected static SqlCredential GetSqlCredentials(string sqlUsername, string sqlPassword)
		{
			// SqlCredential accepts only a read-only SecureString, so the password is copied in
			// one character at a time and then locked; a null password throws at ToCharArray.
			var sqlPasswordSecure = new SecureString();
			foreach (var c in sqlPassword.ToCharArray())
				sqlPasswordSecure.AppendChar(c);
			sqlPasswordSecure.MakeReadOnly();

			return new SqlCredential(sqlUsername, sqlPasswordSecure);
		}


		protected static SqlCredential GetSqlCredentials(QueryString arguments)
		{
			return GetSqlCredentials(arguments[SqlUsernameKey], arguments[SqlPasswordKey]);
		}


		protected static bool ValidateArguments(string sqlSource, string sqlUsername, string sqlPassword)
		{
			if (string.IsNullOrEmpty(sqlSource) || string.IsNullOrEmpty(sqlUsername) || string.IsNullOrEmpty(sqlPassword))
			{
				return false;
			}

			return true;
		}


		protected static bool ValidateArguments(QueryString arguments)
		{
			// Checks that each key exists before reading its value and returns false at the first
			// key that is missing or empty.
			foreach (var key in new[] { SqlSourceKey, SqlUsernameKey, SqlPasswordKey })
			{
				if (!arguments.ContainsKey(key))
				{
					return false;
				}

				if (string.IsNullOrEmpty(arguments[key]))
				{
					return false;
				}
			}

			return true;
		}
	}
}
