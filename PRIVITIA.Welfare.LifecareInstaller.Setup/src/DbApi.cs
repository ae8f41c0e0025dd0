/*
 * Writes database-access settings for one system to two places: a dbapi.ini file in the classic
 * directory, and the TSS configuration store through a generated text script run by TssImportTask.
 * AddValues is the entry point and picks either target or both. The file path merges the given
 * key/value pairs into one INI section. The TSS path builds a pipe-separated command script:
 * header, per-system data and license-dependent entries, all between a Connect and a Disconnect
 * line. The database password field is shared state: AddHeader replaces it through Encrypt before
 * any login line is written, so every later Password line carries the replaced value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using WE.Deploy.Entities;
using WE.Deploy.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class DbApi
    {
      /// <summary>
      /// Target and credentials for the TSS Connect line; an empty _tssDomain turns the whole TSS
      /// path off.
      /// </summary>
      readonly string _tssServer;
      readonly string _tssDomain;
      readonly string _tssUser;
      readonly string _tssPassword;

      private readonly string _section;
      private readonly string _classicDir;
      /// <summary>
      /// License flags that decide which extra BoU sub-products and CDS entries are written to TSS.
      /// </summary>
      private License License { get; }
      private readonly string _system;
      private readonly string _logfile;
      private readonly string _dbUser;
      /// <summary>
      /// Not readonly because AddHeader passes it by ref to Encrypt and the result is stored back
      /// into this field.
      /// </summary>
      private string _dbPassword;
      /// <summary>
      /// Key order handed to both IniFileParser.Parse and ConfigurationFile, whether dbapi.ini is
      /// loaded or created fresh.
      /// </summary>
      private readonly List<string> _preferableKeyOrder = new List<string>
      {
        "APIDLL",
        "APPNAME",
        "OLE_PARAM",
        "OLE_POOL",
        "OLE_PROVIDER",
        "OLE_DBMS",
        "OLE_STP_FETCH",
            ",OLE_STP_OWN",
        "SYSTABLEOWNER",
        "DATABASE",
        "SERVER",
        "STOREDPROC",
        "CLI_ANSICONVERT",
        "CLI_MAXPROC",
        "CLI_CURSORTYPE",
        ",TABLEOWNER",
        "CONVERTCODEPAGE",
        "PERMITFNUTT",
        "ANSIMAX",
        "SHOWORIGERROR",
        "LOGORIGERROR",
        "LOGSQLONERROR",
        "LOGPROCERROR",
        "AUTOCOMMIT",
        "LIKEPROCENT",
        "MINDAT",
        "ERROR_OUT_CES",
        "TRACE_OUT_DEBUG",
        "TRACE_OUT_MESSBOX",
        "TRACE_OUT_LOGFILE",
        "TRACE_OUT_KZG",
        "TRACE_OUT_KZG_DLL",
        "TRACE_SQL",
        "TRACE_PGMFLOW",
        "TRACE_SQLTIME",
        "TRACE_DAPI",
        "DBAPI_LOG_NAME"
      };

        public DbApi(string installId, License license, string tssServer, string tssDomain, string tssUser, string tssPassword, string system, string dbUser, string dbPassword, string classicDir, string section, string logDirectory)
        {
            License = license;
            _tssServer = tssServer;
            _tssDomain = tssDomain;
            _tssUser = tssUser;
            _tssPassword = tssPassword;
            _system = system;
            _dbUser = dbUser;
            _dbPassword = dbPassword;
            _classicDir = classicDir;
            _section = section;
            // Example: logDirectory "C:\logs", system "BoU" and installId "7" give
            // C:\logs\dbapi_bou_7.log; the system part is lower-cased.
            _logfile = Path.Combine(logDirectory, "dbapi_" + _system.ToLowerInvariant() + "_" + installId + ".log");
        }

        /// <summary>
        /// Both targets default to on; the file is written before the TSS script runs, so if
        /// WriteToTss throws, dbapi.ini has already been updated.
        /// </summary>
        public void AddValues(IDictionary<string, string> parameters, bool toFile = true, bool toTss = true)
        {
            if (toFile)
            {
                WriteToFile(parameters);
            }
            if (toTss)
            {
                WriteToTss(parameters);
            }
        }

        private void WriteToFile(IDictionary<string, string> parameters)
        {
            string filename = Path.Combine(_classicDir, "dbapi.ini");

            if (!Directory.Exists(_classicDir))
            {
                Directory.CreateDirectory(_classicDir);
            }

            // An existing file is parsed so its other sections and keys are kept; otherwise a new
            // configuration starts empty.
            IConfigurationFile config = File.Exists(filename) ? IniFileParser.Parse(filename, null, _preferableKeyOrder) : new ConfigurationFile(null, _preferableKeyOrder);

            foreach (var keyValueParameter in parameters)
            {
                // Every pair goes into the one section given to the constructor.
                config.Write(_section, keyValueParameter.Key, keyValueParameter.Value);
            }
            
            // The whole file is rewritten from config.Lines; Encoding.Default is passed explicitly
            // instead of the UTF-8 default of WriteAllLines.
            File.WriteAllLines(filename, config.Lines, Encoding.Default);
        }

        private void WriteToTss(IDictionary<string, string> parameters)
        {
            // Without a domain no script is built or imported, so AddValues then writes only the
            // file, if toFile is set.
            if (string.IsNullOrEmpty(_tssDomain))
            {
                return;
            }

            var script = new StringWriter();

            script.WriteLine("SetServer|" + _tssServer); 
            // Example: user "admin", domain "CORP" and password "x" give "Connect|admin@CORP|x".
            script.WriteLine("Connect|" + _tssUser + GetTssDomainWithAtCharacter(_tssDomain) + "|" + _tssPassword);
            script.WriteLine("ActivateRole|SysRole");

            // The comparison is case-sensitive: only the exact spelling "BoU" selects the BoU
            // header and entries, and any other spelling, "bou" included, takes the generic
            // header.
            if (_system.Equals("BoU"))
            {
                AddBoUHeader(script, parameters);
            }
            else
            {
                AddHeader(script, parameters, _system, _system + ".Databas", _system);

            }

            if (_system.Equals("BoU"))
            {
                // These CDS entries go to TSB.Databas, not to the system's own object; the BOU_GY
                // and BOU_GI entries follow the same license flags as AddBoUHeader.
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|BOU.CDS|DBB_PATH|.\\");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|BOU.CDS|SERVER|SqlServer");
                if (License.SkolaGy)
                {
                    script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|BOU_GY.CDS|DBB_PATH|.\\");
                    script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|BOU_GY.CDS|SERVER|SqlServer");
                }
                if (License.Intagning)
                {
                    script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|BOU_GI.CDS|DBB_PATH|.\\");
                    script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|BOU_GI.CDS|SERVER|SqlServer");
                }
            }

            if (_system.Equals("VoO"))
            {
                // VoO and IFO get the same four CDS lines, plus SP_START and SP_STOP under the
                // bare system key.
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|VOO.CDS|DBB_PATH|.\\");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|VOO.CDS|SERVER|SqlServer");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|VOO.CDS|SP_START|SPNYUSER");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|VOO.CDS|SP_STOP|SPDELUSER");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|VOO|SP_START|SPNYUSER");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|VOO|SP_STOP|SPDELUSER");
            }

            if (_system.Equals("IFO"))
            {
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|IFO.CDS|DBB_PATH|.\\");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|IFO.CDS|SERVER|SqlServer");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|IFO.CDS|SP_START|SPNYUSER");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|IFO.CDS|SP_STOP|SPDELUSER");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|IFO|SP_START|SPNYUSER");
                script.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|IFO|SP_STOP|SPDELUSER");
            }

            script.WriteLine("Disconnect");

            TssImportTask tssImport = new TssImportTask();
            // The log file built in the constructor receives the import output, and the whole
            // script runs as one import.
            tssImport.ImportScript(script.ToString(), _logfile, ".");
        }

        /// <summary>
        /// The main header must come first because AddHeader replaces _dbPassword; the licensed
        /// sub-products written after it reuse the same user and the replaced password, all
        /// pointing at the BoU.Databas object.
        /// </summary>
        private void AddBoUHeader(TextWriter script, IDictionary<string, string> parameters)
        {
            AddHeader(script, parameters, _system, _system + ".Databas", _system);

            if (License.SkolaGy)
                AddUserPwd(script, "BoU_Gy", "BoU.Databas", "Barn och utbildning gymn");
            if (License.Intagning)
                AddUserPwd(script, "BoU_Gi", "BoU.Databas", "Ansökan & Intagning");
            if (License.KulturSkola)
                AddUserPwd(script, "BoU_Ks", "BoU.Databas", "Barn och utbildning kulturskola");
            if (License.Praktik)
                AddUserPwd(script, "BoU_Pr", "BoU.Databas", "Barn och utbildning praktik");
        }

        /// <summary>
        /// Writes the login user, a SavePassword flag of 1, the current _dbPassword and a Products
        /// value of the form description#section#XFiles.QProduct.1#dbObjectName; for example system
        /// "BoU_Pr" with section "S" gives "Barn och utbildning
        /// praktik#S#XFiles.QProduct.1#BoU.Databas".
        /// </summary>
        private void AddUserPwd(TextWriter file, string system, string dbObjectName, string description)
        {
            file.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|" + system + ".Login|User|" + _dbUser);
            file.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|" + system + ".Login|SavePassword|1");
            file.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|" + system + ".Login|Password|" + _dbPassword);
            file.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|Products|" + system + "|" + description + "#" + _section + "#XFiles.QProduct.1#" + dbObjectName);
        }

        private void AddHeader(TextWriter file, IDictionary<string, string> parameters, string system, string dbObjectName, string description)
        {
            // Runs on every call and changes the field through ref, so the Password lines written
            // below carry the value Encrypt leaves behind.
            new DatabasePasswordObfuscator().Encrypt(ref _dbPassword, false);

            file.WriteLine("CreateObject|" + system + ".Databas|TSS_CONFIG");
            file.WriteLine("WriteData|" + system + ".Databas|TSS_CONFIG|*|*|Object|Hidden|2");
            foreach (var key in parameters.Keys)
            {
                var value = parameters[key];
                // Example: system "VoO", section "S", key "SERVER" and value "db1" give
                // "WriteData|VoO.Databas|TSS_CONFIG|*|*|S|SERVER|db1".
                file.WriteLine("WriteData|" + system + ".Databas|TSS_CONFIG|*|*|" + _section + "|" + key + "|" + value);
            }
            AddUserPwd(file, system, dbObjectName, description);
            // The name is upper-cased, so "pcc" and "Pcc" both match; PCC and FTB get a Products
            // value without the trailing object name, written after the one from AddUserPwd.
            switch (system.ToUpper())
            {
                case "PCC":
                case "FTB":
                    file.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|Products|" + system + "|" + description + "#" + _section + "#XFiles.QProduct.1");
                    return;
                default:
                    file.WriteLine("WriteData|TSB.Databas|TSS_CONFIG|*|*|Products|" + system + "|" + description + "#" + _section + "#XFiles.QProduct.1#" + dbObjectName);
                    return;
            }
        }

        private string GetTssDomainWithAtCharacter(string domain)
        {
            if (!string.IsNullOrEmpty(domain))
            {
                return "@" + domain;
            }
            return "";
        }
    }
}
