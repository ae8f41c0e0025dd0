/*
 * Reads and writes the product version log table named by the install context. The INSERT order
 * puts product code, function, status, date and time into each row. Reads run plain SQL text
 * through the context's database and select rows by FUNKTION: the newest VERSION status, the
 * INSTTYP and KUNDTYP values, or every STATUS of one function. AddTask writes inside a transaction
 * on the context's connection. FunctionString gives the FUNKTION text for both writing and
 * reading, so the two directions use the same keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVITIA.Welfare.Common.Data;
using WE.Deploy.Entities;

namespace WE.Deploy.DAL
{
	public class PrmLogRepository : IPrmLogRepository
	{
		public DatabaseInstallContext Context
		{
			get;
		}

		public string CurrentVersion
		{
			get
			{
				// The newest row comes first because the yyyyMMdd and HHmmss text written by
				// AddTask sorts correctly as strings; with no VERSION row the result is an empty
				// string.
				var selectVersionSql = $"SELECT STATUS FROM {this.Context.ProductVersionTable} WHERE FUNKTION = 'VERSION' ORDER BY UPDDAT DESC, UPDTID DESC";

				using ( var reader = this.Context.Database.ExecuteReader(CommandType.Text, selectVersionSql) )
				{
					return reader.Read() ? reader["STATUS"].ToString() : string.Empty;
				}
			}
		}

		public IEnumerable<string> InstallationType
		{
			get
			{
				var tasks = new List<string>();

				string cmd = "select * from " + this.Context.ProductVersionTable + " where FUNKTION = 'INSTTYP'";
				using ( IDataReader dataReader = this.Context.Database.ExecuteReader(CommandType.Text, cmd) )
				{
					while ( dataReader.Read() )
					{
						string task = (string) dataReader["STATUS"];
						if ( !string.IsNullOrEmpty(task) )
						{
							tasks.Add(task);

							// Each of these two types adds a second entry, so a database marked
							// ClassicVux yields both ClassicVux and ClassicVx.
							if ( task.Equals("LifecareVux", StringComparison.InvariantCultureIgnoreCase) )
							{
								tasks.Add("LifecareVx");
							}

							if ( task.Equals("ClassicVux", StringComparison.InvariantCultureIgnoreCase) )
							{
								tasks.Add("ClassicVx");
							}
						}
					}

					return tasks;
				}
			}
		}

		public IEnumerable<string> CustomerType
		{
			get
			{
				// As an iterator, this getter runs the query only when the result is enumerated,
				// and the reader stays open until enumeration ends or is disposed.
				string cmd = "select * from " + this.Context.ProductVersionTable + " where FUNKTION = 'KUNDTYP'";
				using ( IDataReader reader = this.Context.Database.ExecuteReader(CommandType.Text, cmd) )
				{
					while ( reader.Read() )
					{
						string customerType = (string) reader["STATUS"];
						if ( !string.IsNullOrEmpty(customerType) )
						{
							yield return customerType;
						}
					}
				}
			}
		}

		public PrmLogRepository(DatabaseInstallContext context)
		{
			this.Context = context;
		}

		public void AddTask(string task, PrmLogFunction function)
		{
			string date = DateTime.Now.ToString("yyyyMMdd");
			string time = DateTime.Now.ToString("HHmmss");
			// Single quotes are doubled so the product code and the task can sit inside SQL string
			// literals.
			string productCode = this.Context.DatabaseIdentifier.ToUpper().Replace("'", "''");

			using ( var transaction = this.Context.Connection.BeginTransaction() )
			{
				// For VERSION, the product's old version row is deleted in the same transaction,
				// so one current version per product remains; rows of other functions accumulate.
				if ( function == PrmLogFunction.Version )
				{
					string deleteVersionSql = "DELETE FROM " + this.Context.ProductVersionTable + " WHERE PRODKOD = '" + productCode + "' AND FUNKTION = 'VERSION'";
					this.Context.Database.ExecuteNonQuery(transaction, CommandType.Text, deleteVersionSql);
				}

				string insertSql = "INSERT INTO " + this.Context.ProductVersionTable + " VALUES('" + productCode + "','" + FunctionString(function) + "', '" + (task ?? string.Empty).Replace("'", "''") + "','" + date + "','" + time + "')";

				this.Context.Database.ExecuteNonQuery(transaction, CommandType.Text, insertSql);
				// The delete and the insert become visible together; if either statement throws,
				// the transaction is disposed without a commit.
				transaction.Commit();
			}
		}

		public HashSet<string> GetTasks(PrmLogFunction function)
		{
			HashSet<string> tasks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			// Every row is read and filtered in code, across all product codes. FUNKTION must
			// equal the text exactly, but the set ignores case, so statuses 'a.sql' and 'A.SQL'
			// count once.
			string cmd = "SELECT FUNKTION, STATUS FROM " + this.Context.ProductVersionTable;
			using ( IDataReader reader = this.Context.Database.ExecuteReader(CommandType.Text, cmd) )
			{
				while ( reader.Read() )
				{
					if ( reader["FUNKTION"].Equals(FunctionString(function)) )
					{
						tasks.Add((string) reader["STATUS"]);
					}
				}
			}

			return tasks;
		}

		public static string FunctionString(PrmLogFunction function)
		{
			switch ( function )
			{
				case PrmLogFunction.Version:
				{
					return "VERSION";
				}

				case PrmLogFunction.Upgrade:
				{
					return "UPGRADE";
				}

				case PrmLogFunction.FixOnce:
				{
					return "FIX_ONCE";
				}

				case PrmLogFunction.Fix:
				{
					return "FIX";
				}

				case PrmLogFunction.FixRecept:
				{
					return "FIX_RECEPT";
				}

				case PrmLogFunction.Rebase:
				{
					return "REBASE";
				}
			}

			// Any enum value without a case above ends here.
			throw new NotImplementedException($"Function to string needs implementation for '{function}'");
		}
	}
}
