/*
 * Reads the client and server SysLog settings from central configuration and runs one process-wide
 * dispatcher that sends log items to the SysLog web service, appends them to a local file, or
 * drops them. ConfigurationSerializer fills the settings classes under the "*" domain, while
 * SysLogDispatcherSettings supplies the URIs that both the dispatcher's proxies and
 * SysLogAdministration use. The dispatcher is built once by a static field initializer. If its
 * constructor fails, the error is stored and rethrown on every Singleton access. Send hands a list
 * of items to the service or a file. On failure the items stay in the list for a later call until
 * their count reaches the retry limit; then they are reported to the Application event log and
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Web.Services.Protocols;
using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using Velletec.SysLog.Client.Abstractions;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    /// <summary>
    /// Holds the client part of the SysLog configuration values
    /// </summary>
    [XmlRoot]
    public class SysLogConfiguration
    {
        /// <summary>
        /// These fields start at zero and keep that value when the configuration has no matching
        /// entry, because nothing in this class assigns defaults.
        /// </summary>
        private int m_cacheSize;
        private int m_maxItemsForRetry;
        private int m_processInterval;

        /// <summary>
        /// Number of items to cache before sending to server.
        /// </summary>
        public int CacheSize
        {
        	get { return m_cacheSize; }
        	set { m_cacheSize = value; }
        }
        /// <summary>
        /// Defines the maximum number of items that can remain in the internal cache, before buffered items are removed. If there are less items in the cache, they will not be erased
        /// </summary>
        public int MaxItemsForRetry
        {
        	get { return m_maxItemsForRetry; }
        	set { m_maxItemsForRetry = value; }
        }
        /// <summary>
        /// Defines the interval in seconds, at which the LogDispatcher worker thread asynchronously will send this log to the server.
        /// </summary>
        public int ProcessInterval
        {
            get { return m_processInterval; }
            set { m_processInterval = value; }
        }
     }

    /// <summary>
    /// Holds the SERVER part of the SysLog configuration values
    /// </summary>
    [XmlRoot]
    public class SysLogServerConfiguration
    {
        /// <summary>
        /// The string settings default to empty rather than null, so callers that use
        /// string.IsNullOrEmpty treat an unset value the same way in both cases.
        /// </summary>
        private string m_SysLogServiceUri = string.Empty;
        /// <summary>
        /// Holds the URI where the SysLog web-service is located normally at
        /// http://websitename/SysLog/SysLogWS.asmx
        /// </summary>
        public string SysLogServiceUri
        {
        	get { return m_SysLogServiceUri; }
        	set { m_SysLogServiceUri = value; }
        }
        private string m_SysLogAdminServiceUri = string.Empty;
        /// <summary>
        /// Holds the URI where the SysLog admin web-service is located normally at
        /// http://websitename/SysLog/SysLogAdminWS.asmx
        /// </summary>
        public string SysLogAdminServiceUri
        {
            get { return m_SysLogAdminServiceUri; }
            set { m_SysLogAdminServiceUri = value; }
        }

        private string m_DatabaseProvider = string.Empty;
        /// <summary>
        /// Name of database provider, i.e. "System.Data.SqlClient"
        /// </summary>
        public string DatabaseProvider
        {
            get { return m_DatabaseProvider; }
            set { m_DatabaseProvider = value; }
        }
        private string m_DataSource = string.Empty;
        /// <summary>
        /// Name of database instance, "host\instance" for a sqlserver database
        /// </summary>
        public string DataSource
        {
            get { return m_DataSource; }
            set { m_DataSource = value; }
        }
        private string m_Database = string.Empty;
        /// <summary>
        /// Name of database, "SysLog" can be used as default name
        /// </summary>
        public string Database
        {
            get { return m_Database; }
            set { m_Database = value; }
        }
        private string m_DatabaseUserId = string.Empty;
        /// <summary>
        /// Name of database user, used to perform operations on the database
        /// Note: db user needs db_datawriter and db_datareader roles if the sql connection openener will be used. If an explicit connectionstring object is specified, these roles are not needed
        /// </summary>
        public string DatabaseUserId
        {
            get { return m_DatabaseUserId; }
            set { m_DatabaseUserId = value; }
        }
        private string m_DatabaseUserPassword = string.Empty;
        /// <summary>
        /// The database user's password
        /// </summary>
        public string DatabaseUserPassword
        {
            get { return m_DatabaseUserPassword; }
            set { m_DatabaseUserPassword = value; }
        }

        private int m_cacheSize;
        /// <summary>
        /// Number of items to cache before sending to server.
        /// </summary>
        public int CacheSize
        {
            get { return m_cacheSize; }
            set { m_cacheSize = value; }
        }
        private int m_maxItemsForRetry;
        /// <summary>
        /// Defines the maximum number of items that can remain in the internal cache, before buffered items are removed. If there are less items in the cache, they will not be erased
        /// </summary>
        public int MaxItemsForRetry
        {
            get { return m_maxItemsForRetry; }
            set { m_maxItemsForRetry = value; }
        }
        private int m_processInterval;
        /// <summary>
        /// Defines the interval in seconds, at which the LogDispatcher worker thread asynchronously will send this log to the server.
        /// </summary>
        public int ProcessInterval
        {
                    get { return m_processInterval; }
                    set { m_processInterval = value; }
        }
    }

    /// <summary>
    /// provides a service to administrate the syslog database
    /// </summary>
    public class SysLogAdministration
    {
        /// <summary>
        /// The proxy URL is copied straight from the admin service URI setting, without the path
        /// completion that the dispatcher's InitializeProxy applies.
        /// </summary>
        public SysLogAdministration()
        {
            m_proxy = new PRIVITIA.Welfare.Common.SysLogAdminAgent.SysLogAdministrationWS();
            SysLogDispatcherSettings settings = new SysLogDispatcherSettings();
            m_proxy.Url = settings.SysLogAdminServiceUri;
        }

        /// <summary>
        /// Performs the installation through the SysLog admin web-service
        /// </summary>
        /// <returns>SysLogResult returned by the admin web-service</returns>
        public PRIVITIA.Welfare.Common.SysLogAdminAgent.SysLogResult Install()
        {
            // This is a synchronous SOAP call, so it blocks until the admin service answers;
            // transport errors surface as exceptions from the proxy.
            return m_proxy.Install();
        }

        private PRIVITIA.Welfare.Common.SysLogAdminAgent.SysLogAdministrationWS m_proxy;
    }

    /// <summary>
    /// This class gives access to retrieve configuration entries
    /// </summary>
    public class SysLogConfigurationReader
    {
        /// <summary>
        /// Returns the SysLog configuration entries for the requested domain
        /// </summary>
        public SysLogConfiguration ReadSysLogConfigurationEntries()
        {
            // Every reader method uses the wildcard domain "*", so none of them selects a specific
            // domain.
            ConfigurationDomainInfo info = new ConfigurationDomainInfo();
            info.DomainId = "*";
            ConfigurationDomain domain = new ConfigurationDomain(info);
            ConfigurationSerializer serializer = new ConfigurationSerializer(typeof(SysLogConfiguration), domain);
            // Client settings are stored under the running application's key, so each application
            // can carry its own cache size, retry limit and interval.
            return (SysLogConfiguration)serializer.Deserialize(ConfigurationManager.ApplicationKey);
        }

        /// <summary>
        /// Returns the SysLogServer configuration entries for the requested domain
        /// </summary>
        public SysLogServerConfiguration ReadSysLogServerConfigurationEntries()
        {
            ConfigurationDomainInfo info = new ConfigurationDomainInfo();
            info.DomainId = "*";
            ConfigurationDomain domain = new ConfigurationDomain(info);
            ConfigurationSerializer serializer = new ConfigurationSerializer(typeof(SysLogServerConfiguration), domain);
            // Server settings live under the fixed key "Common.Services.SysLog" and are shared by
            // every application that reads them.
            return (SysLogServerConfiguration)serializer.Deserialize("Common.Services.SysLog");
        }

        /// <summary>
        /// Returns the SysLog configuration entries for the requested domain
        /// </summary>
        public SysLogConfiguration ReadSysLogConfigurationEntries(ConfigurationReader reader)
        {
            ConfigurationDomainInfo info = new ConfigurationDomainInfo();
            info.DomainId = "*";
            ConfigurationDomain domain = new ConfigurationDomain(info);
            ConfigurationSerializer serializer = new ConfigurationSerializer(typeof(SysLogConfiguration), domain);
            // This overload reads through the given reader instead of the serializer's default
            // source, using the same key and domain.
            return (SysLogConfiguration)serializer.Deserialize(ConfigurationManager.ApplicationKey, reader);
        }

        /// <summary>
        /// Returns the SysLogServer configuration entries for the requested domain
        /// </summary>
        public SysLogServerConfiguration ReadSysLogServerConfigurationEntries(ConfigurationReader reader)
        {
            ConfigurationDomainInfo info = new ConfigurationDomainInfo();
            info.DomainId = "*";
            ConfigurationDomain domain = new ConfigurationDomain(info);
            ConfigurationSerializer serializer = new ConfigurationSerializer(typeof(SysLogServerConfiguration), domain);
            return (SysLogServerConfiguration)serializer.Deserialize("Common.Services.SysLog", reader);
        }
    }

    /// <summary>
    /// Only one instance exists, created by the static field below through the private constructor.
    /// </summary>
    class SysLogDispatcher : SysLogDispatcherBase
    {
        /// <summary>
        /// Stop is run through this delegate so BeginStop can execute it on a thread-pool thread by
        /// using BeginInvoke.
        /// </summary>
        private delegate void AsyncMethodCaller();
        private AsyncMethodCaller m_caller;
        private static readonly Object m_eventLogLock = new Object();
        private static System.Diagnostics.EventLog m_eventLog;

        /// <summary>
        /// The static initializer runs the constructor exactly once per AppDomain; the constructor
        /// never throws, because it keeps any failure in m_exception instead.
        /// </summary>
        private static readonly SysLogDispatcher m_singleton = new SysLogDispatcher();
        private Object m_dispatcherBusy = new Object();
        private PRIVITIA.Welfare.Common.SysLogAgent.SysLogWS m_proxy;
        private PRIVITIA.Welfare.Common.SysLogAdminAgent.SysLogAdministrationWS m_adminProxy;
        /// <summary>
        /// This holds the wrapped initialization failure; it is null when construction succeeded.
        /// </summary>
        private Exception m_exception;
        
        public static SysLogDispatcher Singleton
        {
            get
            {
                // A failed construction is never retried, so every access after a failed start
                // rethrows the same stored exception.
                if (m_singleton.Exception != null)
                {
                    throw m_singleton.Exception;
                }
                return m_singleton;
            }
        }

        /// <summary>
        /// Returns a copy of the most recently written event log messages
        /// </summary>
        public List<string> ListMessages
        {
            get
            {
                // The copy is taken under the same lock that EntryWrittenHandler uses, so callers
                // can enumerate the result while new entries keep arriving.
                List<string> eventLogMessages = new List<string>(10);
                lock (m_eventLogMessages)
                {
                    eventLogMessages.AddRange(m_eventLogMessages);
                }
                return eventLogMessages;
            }
        }

        private Exception Exception
        {
            get { return m_exception; }
        }

        /// <summary>
        /// The level set by SetLogLevel; while null the level comes from configuration.
        /// </summary>
        private int? m_logLevel;

        /// <summary>
        /// True when the dispatcher started without error.
        /// </summary>
        internal static bool IsInitialized
        {
            get { return m_singleton.Exception == null; }
        }

        internal bool IsActive(PRIVITIA.Welfare.Common.SysLogAgent.LogLevel level)
        {
            return Activated(level);
        }

        internal void SetLogLevel(PRIVITIA.Welfare.Common.SysLogAgent.LogLevel level)
        {
            m_logLevel = (int)level;
        }
        
        private SysLogDispatcher()
        {
            try
            {
                // The DomainUnload handler is registered first, so it is in place before the
                // worker is started at the end of this constructor.
                AppDomain.CurrentDomain.DomainUnload += new EventHandler(DomainUnload);
                Settings = new SysLogDispatcherSettings();

                // The list capacity is taken from CacheSize; a zero or missing setting just gives
                // an empty starting capacity.
                m_list = new List<PRIVITIA.Welfare.Common.SysLogAgent.SysLogItem>(Settings.CacheSize);
                m_proxy = new PRIVITIA.Welfare.Common.SysLogAgent.SysLogWS();
                // A service URI is required; throwing here sends control to the catch block, which
                // records the failure instead of starting the dispatcher.
                if (string.IsNullOrEmpty(Settings.SysLogServiceUri))
                {
                    throw new ApplicationException("SysLogServiceUri must be specified");
                }
                else
                {
                    InitializeProxy(m_proxy, new Uri(Settings.SysLogServiceUri));
                }

                m_adminProxy = new PRIVITIA.Welfare.Common.SysLogAdminAgent.SysLogAdministrationWS();
                // The admin URI goes through the same path completion as the main service URI.
                InitializeProxy(m_adminProxy, new Uri(Settings.SysLogAdminServiceUri));

                // The event is created before Start, so the worker thread never sees it as null.
                m_listFull = new AutoResetEvent(false);

                // Start is called last, so the settings, list, proxies and event are all in place
                // before dispatching begins.
                Start();
            }
            catch (Exception ex)
            {
                // The failure is wrapped and kept so that Singleton can rethrow it to callers.
                m_exception = new Exception("SysLogDispatcher initialization failed", ex);
                
                // Failing to write to the event log is swallowed, so the stored exception stays
                // the only result of a failed construction.
                try
                {
                    LogErrorToEventLog("SysLogDispatcher initialization failed. Exception: " + ex.Message + " Stacktrace: "+ex.StackTrace);
                }
                catch
                {
                }
            }
        }

        // -----------------------------------------------------------
        // EXECUTE DISPATCH LOOP
        /// <summary>
        /// This method is executed by the dispatcher's thread
        /// </summary>
        protected override void ExecuteDispatchLoop()
        {
            try
            {
                // Any exception that escapes the loop hands control to RetryQueuedItems rather
                // than ending the dispatcher thread with an unhandled exception.
                DispatchLoop();
            }
            catch (Exception)
            {
                RetryQueuedItems();
            }
        }
        
        // -----------------------------------------------------------
        // GET CURRENT LEVEL
        /// <summary>
        /// Get the currents logging level according to configuration settings
        /// </summary>
        protected override int GetCurrentLevel()
        {
            if (m_logLevel.HasValue)
            {
                return m_logLevel.Value;
            }

            // The default level is 3 when no configuration overrides it.
            int currentlevel = 3;

            // check name in global meta configuration
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["MetaServiceUri"]))
            {
                // When a meta service is configured, the global level replaces the default
                // outright, even if it is lower.
                ConfigurationReader gReader = ConfigurationManager.GetReader("*");
                int level;
                if (gReader.TryGetInt( "Common.Services.SysLog.Level", out level))
                {
                    currentlevel = level;
                }
            }

            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["LogLevel"]))
            {
                // int.Parse throws FormatException on a non-numeric LogLevel. For example, with
                // global level 2, LogLevel "5" gives 5, while LogLevel "1" leaves 2.
                int level = int.Parse(System.Configuration.ConfigurationManager.AppSettings["LogLevel"]);
                // A local setting can only raise the level above the global one, never lower it.
                if (level > currentlevel)
                {
                    currentlevel = level;
                }
            }
            else if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["MetaServiceUri"]))
            {
                ConfigurationReader gReader = ConfigurationManager.GetReader( "*");
                int levelMetaLocal;
                // The application-specific meta key is read only when appSettings has no LogLevel,
                // and like LogLevel it can only raise the level.
                if (gReader.TryGetInt( ConfigurationManager.ApplicationKey + ".SysLog.Level", out levelMetaLocal))
                {
                    if (levelMetaLocal > currentlevel)
                    {
                        currentlevel = levelMetaLocal;
                    }

                }
            }
            return currentlevel;
         }


        // -----------------------------------------------------------
        // SEND
        protected override void Send(ref List<PRIVITIA.Welfare.Common.SysLogAgent.SysLogItem> sendlist, int maxItemsForRetry)
        {
            try
            {
                if (m_proxy.Url.StartsWith("file://"))
                {
                    if (!m_proxy.Url.Equals("file://dev/null", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // file:///sysloxlog.txt
                        Uri u = new Uri(m_proxy.Url);
                        WriteToFile(u.LocalPath, sendlist);
                    }
                }
                else
                {
                    // The whole batch goes out in one SOAP call.
                    m_proxy.WriteLogItems(sendlist.ToArray());
                }
                // The list is cleared only after the write succeeds; because it is passed by ref,
                // this empties the caller's list.
                sendlist.Clear();
            }
            catch (Exception e)
            {
                // Below the retry limit a failed batch stays in the list so a later call can
                // resend it. For example, with a limit of 100, a failed batch of 40 items is kept,
                // while 100 or more are logged and dropped.
                if (sendlist.Count >= maxItemsForRetry)
                {
                    try
                    {
                        LogErrorToEventLog("Service call failed.Number of log items in the list were: " + sendlist.Count + ". Exception: " + e.Message + " Stacktrace: " + e.StackTrace);
                    }
                    finally
                    {
                        sendlist.Clear();
                    }
                }
            }
        }

        // -----------------------------------------------------------
        // PERFORM DIAGNOSTICS
        internal void PerformDiagnostics(DiagnosticsResult result)
        {
            // Each check is added to result.Steps before its outcome is set, so a report always
            // shows every step that was attempted.
            DiagnosticStep step = new DiagnosticStep("SysLog");
            step.Description = "Checking SysLog URI";
            result.Steps.Add(step);
            if (string.IsNullOrEmpty(Settings.SysLogServiceUri))
            {
                step.Messages.Add("SysLogServiceUri has not been set");
                step.Succeeded = false;
                result.IsOperational = false;
                result.StatusText = step.Messages[0];
            }
            else
            {
                step.Messages.Add("SysLogServiceUri=" + Settings.SysLogServiceUri);
                step.Succeeded = true;
            }
            // This also returns when the caller passed in a result already marked not operational,
            // so the level check is then skipped.
            if (result.IsOperational == false)
            {
                return;
            }

            step = new DiagnosticStep("SysLog");
            step.Description = "Checking LogLevel";
            result.Steps.Add(step);
            try
            {
                // The configured integer is cast to the service's LogLevel enum, and the level is
                // reported by its enum name.
                PRIVITIA.Welfare.Common.SysLogAgent.LogLevel level = (PRIVITIA.Welfare.Common.SysLogAgent.LogLevel)GetCurrentLevel();
                step.Messages.Add("Current LogLevel=" + level.ToString());
                // Only the Debug value is flagged; every other level passes this step.
                if (level == PRIVITIA.Welfare.Common.SysLogAgent.LogLevel.Debug)
                {
                    step.Messages.Add("Warning, log level is set to Debug.");
                    step.Hint = "Make sure that LogLevel in appSettings is set to lower than 7";
                    step.Succeeded = false;
                }
                else
                {
                    step.Succeeded = true;
                }
            }
            catch
            {
                step.Messages.Add("Unknown LogLevel=" + System.Configuration.ConfigurationManager.AppSettings["LogLevel"]);
                step.Succeeded = false;
                result.IsOperational = false;
            }
        }


        // -----------------------------------------------------------
        // SEND BULK ITEMS
        internal void SendBulkItems(List<PRIVITIA.Welfare.Common.SysLogAgent.SysLogItem> sendlist)
        {
            m_proxy.WriteLogItems(sendlist.ToArray());
        }

        // -----------------------------------------------------------
        // FLUSH BROWSE ITEMS
        internal List<PRIVITIA.Welfare.Common.SysLogAdminAgent.SysLogItem> FlushBrowseItems()
        {
            // SetupFilter decides which items the admin service returns; the array is wrapped in a
            // new List for the caller.
            PRIVITIA.Welfare.Common.SysLogAdminAgent.SysLogItem[] items = m_adminProxy.BrowseLogItems(SetupFilter());
            return new List<PRIVITIA.Welfare.Common.SysLogAdminAgent.SysLogItem>(items);
        }

        // -----------------------------------------------------------
        // BEGIN STOP
        public IAsyncResult BeginStop()
        {
            // m_caller is replaced on each call; Callback reads the delegate back from the async
            // result, so overlapping calls each end their own invocation.
            m_caller = new AsyncMethodCaller(Stop);
            return m_caller.BeginInvoke(new AsyncCallback(Callback), null);
        }

        /// <summary>
        /// Callback needs to be public to access via delegate
        /// In reality it should match the signature of the AsyncCallback delegate
        /// </summary>
        public void Callback(IAsyncResult ar)
        {
            System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
            AsyncMethodCaller caller = (AsyncMethodCaller)result.AsyncDelegate;
            // EndInvoke finishes the delegate call and rethrows on this callback thread any
            // exception that Stop threw.
            caller.EndInvoke(ar);
        }

        // -----------------------------------------------------------
        // CREATE SYS LOG ITEM
        protected override PRIVITIA.Welfare.Common.SysLogAgent.SysLogItem CreateSysLogItem(string domain, string subDomain, string source, PRIVITIA.Welfare.Common.SysLogAgent.Facility facility, PRIVITIA.Welfare.Common.SysLogAgent.LogLevel level, string message, string content, List<PRIVITIA.Welfare.Common.SysLogAgent.SysLogItemContext> infoList)
        {
            // Every item gets a fresh correlation id and the local time and machine name. The
            // user, actor, assembly and content-type fields are empty strings, and infoList must
            // not be null because ToArray is called on it.
            return new PRIVITIA.Welfare.Common.SysLogAgent.SysLogItem()
            {
                Domain = domain,
                LogTime = DateTime.Now,
                LogLevel = (PRIVITIA.Welfare.Common.SysLogAgent.LogLevel)Enum.Parse(typeof(PRIVITIA.Welfare.Common.SysLogAgent.LogLevel), level.ToString(), true),
                Facility = (PRIVITIA.Welfare.Common.SysLogAgent.Facility)Enum.Parse(typeof(PRIVITIA.Welfare.Common.SysLogAgent.Facility), facility.ToString(), true),
                Source = source,
                Message = message,
                Content = content,
                HostName = Environment.MachineName,
                SysLogItemContext = infoList.ToArray(),
                CorrelationId = CorrelationId.NewCorrelationId().ToString(),
                SubDomain = subDomain,
                ActiveUser = string.Empty,
                ActiveActor = string.Empty,
                AssemblyName = string.Empty,
                ContentType = string.Empty
            };
        }

        // -----------------------------------------------------------
        // WRITE TO FILE
        private void WriteToFile(string fileName, List<PRIVITIA.Welfare.Common.SysLogAgent.SysLogItem> sendlist)
        {
            // The file is opened for append, so successive batches add to it.
            using (StreamWriter sw = new StreamWriter(fileName, true))
            {
                foreach (PRIVITIA.Welfare.Common.SysLogAgent.SysLogItem item in sendlist)
                {
                    // Each item is written as one tab-separated line: time, source, level,
                    // message.
                    sw.WriteLine(String.Format("{0}\t{1}\t{2}\t{3}", item.LogTime, item.Source, item.LogLevel, item.Message));

                    // Content lines are wrapped in BEGIN/END markers so multi-line content can be
                    // told apart from the next item's line.
                    if (item.Content.Length > 0)
                    {
                        sw.WriteLine("[BEGIN-CONTENT]");
                        sw.WriteLine(item.Content);
                        sw.WriteLine("[END-CONTENT]");
                    }
                }
                sw.Close();
            }
        }

        // -----------------------------------------------------------
        private static void LogErrorToEventLog(string message)
        {
            try
            {

                lock (m_eventLogLock)
                {
                    if (m_eventLog == null)
                    {
                        System.Diagnostics.EventLog log = new System.Diagnostics.EventLog();
                        // EnableRaisingEvents with this handler makes written entries feed the in-memory
                        // list that ListMessages returns.
                        log.EntryWritten += new EntryWrittenEventHandler(_EntryWrittenHandler);
                        log.Log = "Application";
                        log.Source = "PRIVITIA.Welfare.SysLog";
                        log.EnableRaisingEvents = true;
                        m_eventLog = log;
                    }
                    m_eventLog.WriteEntry(message, EventLogEntryType.Error);
                }
            }
            catch (Exception e)
            {
                // Any event-log failure, for example an unregistered source, is rethrown wrapped,
                // so callers must catch it themselves.
                throw new Exception("Error writing to System.Diagnostics.EventLog",e);
            }
        }

        // -----------------------------------------------------------
        private void EntryWrittenHandler(EntryWrittenEventArgs e)
        {
            lock (m_eventLogMessages)
            {

                // This keeps at most 10 messages: when the tenth is already present, the oldest is
                // removed before the new one is added.
                if (m_eventLogMessages.Count > 9)
                {
                    m_eventLogMessages.RemoveAt(0);
                }
                m_eventLogMessages.Add(e.Entry.Message.ToString());
            }
        }

        // -----------------------------------------------------------
        /// <summary>
        /// Make sure the proxy is initialized as expected
        /// </summary>
        private void InitializeProxy(SoapHttpClientProtocol proxy, Uri uri)
        {
            if (uri.Segments.Length == 1)
            {
                int pos = proxy.Url.IndexOf('/', 9); // Leave http:// at the start
                uri = new Uri(uri, proxy.Url.Substring(pos));
            }
            // URIs that already have a path replace the proxy Url unchanged.
            proxy.Url = uri.ToString();
        }

        /// <summary>
        /// The static event handler uses the single instance directly, so it forwards to the single instance's
        /// message list.
        /// </summary>
        private static void _EntryWrittenHandler(object sender, EntryWrittenEventArgs e)
        {
            SysLogDispatcher dispatcher = m_singleton;
            if (dispatcher != null)
            {
                dispatcher.EntryWrittenHandler(e);
            }
        }
    }
}
