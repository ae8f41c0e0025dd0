/*
 * Holds one database's connection settings as an XML-serializable object and validates them
 * lazily: most required getters throw InvalidOperationException when their value was never set, so
 * a missing setting surfaces on first read rather than at deserialization. ConnectionString
 * returns an explicit string if one was given; otherwise, for SqlServer, it builds one from
 * DataSource, UserId, UserPassword, InitialCatalog, MultipleActiveResultSets and Name.
 * TraceableConnectionString derives a loggable copy of that string with the password value masked.
 * Initialized lets callers test whether a provider was set without triggering the DatabaseProvider
 * getter's exception.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.Common.Data.Configuration;

/// <summary>
/// The class holding the database configuration information.
/// </summary>
[XmlRoot(Namespace="http://PRIVITIA.Welfare.Common.Configuration")]
public class DatabaseConfiguration
{
    /// <summary>
    /// Starts at Unknown, the enum's first member, so the DatabaseProvider getter throws until a
    /// provider is assigned.
    /// </summary>
    private DatabaseProvider _databaseProvider;
    private string _name = String.Empty;
    private string _providerAssembly = String.Empty;
    private string _databaseAssemblerType = String.Empty;
    private string _connectionString = String.Empty;
    private string _tableOwner = String.Empty;
    private string _dataSource = String.Empty;
    private string _initialCatalog = String.Empty;
    private string _userId = String.Empty;
    private string _userPassword = String.Empty;
    /// <summary>
    /// On by default, so generated SqlServer connection strings enable MARS unless configuration
    /// turns it off.
    /// </summary>
    private bool _multipleActiveResultSets = true;
    private bool _unicodeStringParametersAsDefault = false;
    private string _sqlServerHelperAssembly = String.Empty;
    private string _sqlServerHelperType = String.Empty;
    private readonly string _adomdProvider = "MSOLAP";
    #region Configuration Fields
	    
    /// <summary>
    /// Gets or sets the name of the database.
    /// </summary>
    /// <value>The name of the database.</value>
    [XmlElement("Name")]
    public string Name 
    {
        get 
        {
            if (_name.Length == 0)
            {
                throw new InvalidOperationException("Database Name has to be set");
            }
            else
            {
                return _name; 
            }
        }
        set { _name = value; }
    }
	
		
    /// <summary>
    /// Gets or sets the database provider.
    /// </summary>
    /// <value>The database provider.</value>
    [XmlElement("DatabaseProvider")]
    public DatabaseProvider DatabaseProvider 
    {
        get 
        { 
            // Unknown doubles as the "not configured" marker, so it can never be returned to
            // callers.
            if (_databaseProvider == DatabaseProvider.Unknown)
            {
                throw new InvalidOperationException("DatabaseProvider has to be set");
            }
            else
            {
                return _databaseProvider; 
            }
        }
        set { _databaseProvider = value; }
    }

    /// <summary>
    /// Gets or sets the name of the assembly that contains the database provider.
    /// </summary>
    /// <value>The name of the assembly containing the database provider</value>
    [XmlElement("ProviderAssembly")]
    public string ProviderAssembly
    {
        get 
        {
            if (_providerAssembly.Length == 0)
            {
                // An empty value falls back to this assembly name instead of failing.
                return "PRIVITIA.Welfare.Common.Data";
            }
            else
            {
                return _providerAssembly;
            }
        }
        set { _providerAssembly = value; }
    }

    /// <summary>
    /// Gets or sets the name of the database assembler.
    /// </summary>
    /// <value>The name of the database assembler.</value>
    [XmlElement("DatabaseAssemblerType")]
    public string DatabaseAssemblerType
    {
        get 
        {
            if (_databaseAssemblerType.Length == 0)
            {
                // Reading DatabaseProvider here means an unset provider throws "DatabaseProvider
                // has to be set" before the assembler fallback is considered; only SqlServer has a
                // default type name.
                if (this.DatabaseProvider == DatabaseProvider.SqlServer)
                {
                    return @"PRIVITIA.Welfare.Common.Data.Sql.SqlDatabaseAssembler";
                }
                else
                    throw new InvalidOperationException("Unknown database assembler");
            }
            else
            {
                return _databaseAssemblerType;
            }
        }
        set { _databaseAssemblerType = value; }
    }

    [XmlElement("DataSource")]
    public string DataSource
    {
        get
        {
            if (_dataSource.Length == 0)
            {
                throw new InvalidOperationException("DataSource must be set");
            }
            return _dataSource;                
        }
        set { _dataSource = value; }
    }

    [XmlElement("InitialCatalog")]
    public string InitialCatalog
    {
        get
        {
            if (_initialCatalog.Length == 0)
            {
                throw new InvalidOperationException("InitialCatalog must be set");
            }
            return _initialCatalog;
        }
        set { _initialCatalog = value; }
    }

    [XmlElement("UserId")]
    public string UserId
    {
        get
        {
            if (_userId.Length == 0)
            {
                throw new InvalidOperationException("UserId must be set");
            }
            return _userId;
        }
        set { _userId = value; }
    }

    [XmlElement("UserPassword")]
    public string UserPassword
    {
        get
        {
            if (_userPassword.Length == 0)
            {
                throw new InvalidOperationException("UserPassword must be set"); 
            }
            return _userPassword;
        }
        set { _userPassword = value; }
    }

    [XmlElement("MultipleActiveResultSets")]
    public bool MultipleActiveResultSets
    {
        get { return _multipleActiveResultSets; }
        set { _multipleActiveResultSets = value; }
    }

    /// <summary>
    /// Gets or sets the connection string.
    /// </summary>
    /// <value>The connection string.</value>
    [XmlElement("ConnectionString")]
    public string ConnectionString 
    {
        get 
        {
            // An explicitly configured string always wins, and the individual DataSource, UserId
            // and similar settings are then never read.
            if (!string.IsNullOrEmpty(_connectionString))
            {
                return _connectionString; 
            }

            // Each property read inside the builder goes through its validating getter, so a
            // missing DataSource, UserId, UserPassword, InitialCatalog or Name throws
            // InvalidOperationException naming that setting.
            if (this.DatabaseProvider == DatabaseProvider.SqlServer)
            {
                return new SqlConnectionStringBuilder()
                {
                    DataSource = this.DataSource,
                    UserID = this.UserId,
                    Password = this.UserPassword,
                    PersistSecurityInfo = false,
                    InitialCatalog = this.InitialCatalog,
                    MultipleActiveResultSets = this.MultipleActiveResultSets,
                    ApplicationName = this.Name,
                    TrustServerCertificate = false
                }.ConnectionString;
            }

            // Reached for any provider other than SqlServer when no explicit string was
            // configured.
            throw new NotSupportedException(
                string.Format("Connection string generation not supported for provider: {0}",
                    this.DatabaseProvider));
        }
        set { _connectionString = value; }
    }

    public string TraceableConnectionString
    {
        get
        {
            // The whole string is lowercased, so the result is for tracing only and differs in
            // case from the real connection string.
            string connection = this.ConnectionString.ToLower();
            // Only the first match is masked; "pwd" is tried first and "password" only when "pwd"
            // is absent. For example "data source=x;password=abc;app=y" finds "password", the
            // value starts after the next '=' and ends at the next ';', giving "data
            // source=x;password=***;app=y".
            int pwdStartPos = connection.IndexOf("pwd", StringComparison.Ordinal);
            if (pwdStartPos == -1)
            {
                pwdStartPos = connection.IndexOf("password", StringComparison.Ordinal);  // Intended for odbc connections
            }
            if (pwdStartPos != -1)
            {
                int pwdStartValPos = connection.IndexOf('=', pwdStartPos) + 1;
                int pwdEndPos = connection.IndexOf(';', pwdStartValPos);

                // A password that is the last entry has no closing ';', so the mask runs to the
                // end of the string.
                if (pwdEndPos == -1)
                {
                    pwdEndPos = connection.Length;
                }
                // The mask keeps the password's length, one '*' per character.
                var buffer = new string('*', (pwdEndPos - pwdStartValPos));
                connection = connection.Substring(0, pwdStartValPos) + buffer + connection.Substring(pwdEndPos);
            }
            return connection;
        }
    }

    [XmlElement("TableOwner")]
    public string TableOwner
    {
        // Unlike the required settings, an unset table owner is returned as an empty string
        // without throwing.
        get { return _tableOwner; }
        set { _tableOwner = value; }
    }


    /// <summary>
    /// Marked obsolete but still validated: reading it while empty throws.
    /// </summary>
    [XmlElement("SqlServerHelperAssembly")]
    [Obsolete]
    public string SqlServerHelperAssembly
    {
        get 
        {
            if (_sqlServerHelperAssembly.Length == 0)
            {
                throw new InvalidOperationException("SqlServerHelperAssembly has to be set");
            }
            else
            {
                return _sqlServerHelperAssembly;
            }
        }
        set { _sqlServerHelperAssembly = value; }
    }

    [Obsolete]
    [XmlElement("SqlServerHelperType")]
    public string SqlServerHelperType
    {
        // Same rule as SqlServerHelperAssembly: an empty value throws on read.
        get
        {
            if (_sqlServerHelperType.Length == 0)
            {
                throw new InvalidOperationException("SqlServerHelperType has to be set");
            }
            else
            {
                return _sqlServerHelperType;
            }
        }
        set { _sqlServerHelperType = value; }
    }

    #endregion
    #region Internals
    /// <summary>
    /// Reads the backing field directly so it can report false instead of throwing like the
    /// DatabaseProvider getter.
    /// </summary>
    public bool Initialized
	{get{return (this._databaseProvider != DatabaseProvider.Unknown);}}
	#endregion

    /// <summary>
    /// We don't use overflow object any more, just use this to create the UnicodeStringAttribute with default character encoding
    /// when CharacterOverflow is true.
    /// </summary>
    [XmlElement("UnicodeStringParametersAsDefault")]
    public bool UnicodeStringParametersAsDefault
    {
        // False unless configuration sets it.
        get
        {
            return _unicodeStringParametersAsDefault;
        }
        set
        {
            _unicodeStringParametersAsDefault = value;
        }
    }	 
}
