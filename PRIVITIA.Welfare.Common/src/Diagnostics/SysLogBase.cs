using System;
using System.Web;
using System.Collections.Generic;

using PRIVITIA.Welfare.Common.SysLogAgent;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
	/// <summary>
	/// This is the base class used to write messages to SysLog subsystem
	/// </summary>
	public abstract class SysLogBase : ISysLogBase
	{
		public delegate void PreCreateLogItemDelegate(object sender, PreCreateLogItemArgs args);
		public static event PreCreateLogItemDelegate PreCreateLogItem;


		public delegate void PreCreateLogItemDelegate2(object sender, PreCreateLogItemArgs args);
		public static event PreCreateLogItemDelegate2 PreCreateLogItem2;


		public delegate void LogItemCreatedDelegate(object sender, LogItemCreatedArgs args);
		public static event LogItemCreatedDelegate LogItemCreated;


		public delegate void LogItemCreatedDelegate2(object sender, LogItemCreatedArgs args);
		public static event LogItemCreatedDelegate2 LogItemCreated2;


		/// <summary>
		/// Holds a common for all child loggers sub-domain
		/// Sub-domain is used to group log records by an arbitrary string in log server DB
		/// The purpose of the sub-domain is to facilitate the categorization of logged messages 
		/// within a particular log instance by a user defined scheme.
		/// </summary>
		private string m_subDomain = String.Empty;


		private List<SysLogItemContext> m_infoList = new List<SysLogItemContext>();
		public List<SysLogItemContext> InfoList
		{
			get
			{
				return m_infoList;
			}
		}



		/// <summary>
		/// Holds a source of the logger.
		/// Source is a machine, which sens the log record (usually, not useful in ASP.NET applications)
		/// </summary>
		public string Source { get; private set; }

		/// <summary>
		/// Holds a domain of the logger.
		/// Domain is used to group log records by the type of service. These values are allocated values.
		/// </summary>
		public string Domain { get; private set; }

		/// <summary>
		/// Sub-domain is use to group syslog records by an arbitrary string in SysLog DB.
		/// The purpose of the sub-domain is to facilitate the categorization of logged messages 
		/// within a particular SysLog instance by a user defined scheme.
		/// </summary>
		public string SubDomain
		{
			get
			{ return m_subDomain; }
			private set
			{ m_subDomain = value; }
		}

		public Facility Facility { get; private set; }


		/// <summary>
		/// Replacement for global-static-singleton SysLog due to some problems with ASP.NET applications
		/// which updates web references
		/// </summary>
		public SysLogBase(string source)
		{
			CommonConstruct(source, string.Empty, Facility.Application);
		}


		public SysLogBase(string source, string domain)
		{
			CommonConstruct(source, domain, Facility.Application);
		}

		public SysLogBase(string source, string domain, string subDomain)
		{
			SubDomain = subDomain;
			CommonConstruct(source, domain, Facility.Application);
		}


		public SysLogBase(string source, IExecutionContext executionContext)
		{
		}

		public SysLogBase(string source, IExecutionContext executionContext, string subDomain)
			: this(source, executionContext)
		{
			SubDomain = subDomain;
		}


		/// <summary>
		/// Replacement for global-static-singleton SysLog due to some problems with ASP.NET applications
		/// which updates web references
		/// </summary>
		public SysLogBase(string source, string domain, Facility facility)
		{
			CommonConstruct(source, domain, facility);
		}

		public SysLogBase(string source, IExecutionContext executionContext, Facility facility)
		{
		}

		public SysLogBase(string source, IExecutionContext executionContext, Facility facility, string subDomain)
			: this(source, executionContext, facility)
		{
			SubDomain = subDomain;
		}


		protected void CommonConstruct(string source, string domain, Facility facility)
		{
			Source = source;
			Domain = domain;
			Facility = facility;

			AddMachineInfo();
			AddProcessInfo();
			AddOSVersionInfo();
			SysLogItemContext sic = new SysLogItemContext();
			sic.Key = "#AppDomain";
			sic.Value = AppDomain.CurrentDomain.FriendlyName;
			m_infoList.Add(sic);

			try
			{
				AddUserHostInfo();
			}
			catch (Exception)
			{
				// Wrap into empty try-catch because this additional information is not crucially important for logging
				// So we can avoid throwing exceptions
				// One of the reasons why exception may occur, is unavailibility of required information.
			}
		}


		public void AddInformation(string key, string value)
		{
			SysLogItemContext sic = new SysLogItemContext();
			sic.Key = key;
			sic.Value = value;

			foreach (SysLogItemContext knownSic in m_infoList)
			{
				if (knownSic.Key == sic.Key)
				{
					throw new ArgumentException("Key " + sic.Key + " has already been added.");
				}
			}

			if (sic.Key.IndexOf("Password", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				sic.Key.IndexOf("Pwd", StringComparison.InvariantCultureIgnoreCase) >= 0)
			{
				return;
			}

			m_infoList.Add(sic);
		}

		/// <summary>
		/// Expect that this method may throw exceptions.
		/// Be sure to catch exceptions if intending to use for diagnostic purposes
		/// Immediately sends performance diagnostic information to SysLog service
		/// </summary>
		/// <param name="result">Check Failed property to look for errors in the worker thread</param>
		public static void PerformDiagnostics(DiagnosticsResult result)
		{
			SysLogDispatcher.Singleton.PerformDiagnostics(result);
		}


		/// <summary>
		/// Stops logging and releases associated threads if any.
		/// Logging subsystem will not work anymore until the process doesn't recycle.
		/// </summary>
		public static void StopLogging()
		{
			SysLogDispatcher.Singleton.BeginStop().AsyncWaitHandle.WaitOne();
		}


		/// <summary>
		/// Tells whether items of the given level are logged at the current log level.
		/// Nothing is active while the logging subsystem has not started.
		/// </summary>
		public static bool IsActive(LogLevel level)
		{
			return SysLogDispatcher.IsInitialized && SysLogDispatcher.Singleton.IsActive(level);
		}


		/// <summary>
		/// Sets the log level of this process, in place of the configured one.
		/// </summary>
		public static void SetLogLevel(LogLevel level)
		{
			SysLogDispatcher.Singleton.SetLogLevel(level);
		}


		public static Uri SysLogUri
		{
			get
			{
				return new Uri(SysLogDispatcher.Singleton.Settings.SysLogServiceUri);
			}
		}


		public string Report(string message, LogLevel level)
		{
			string id = string.Empty;
			switch (level)
			{
				case LogLevel.Alert:
					id = ReportAlert(message);
					break;
				case LogLevel.Critical:
					id = ReportCritical(message);
					break;
				case LogLevel.Debug:
					id = ReportDebug(message);
					break;
				case LogLevel.Emergency:
					id = ReportEmergency(message);
					break;
				case LogLevel.Error:
					id = ReportError(message);
					break;
				case LogLevel.Information:
					id = ReportInformation(message);
					break;
				case LogLevel.Notice:
					id = ReportNotice(message);
					break;
				case LogLevel.Warning:
					id = ReportWarning(message);
					break;
				default:
					id = ReportError("Unknown LogLevel " + (int)level + ", logged message is: " + message);
					break;
			}

			return id;
		}



		public string ReportEmergency(string message)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain, 
				this.Source, this.Facility, LogLevel.Emergency, message, String.Empty, this.m_infoList);
		}

		public string ReportEmergency(string message, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Emergency, message, content, this.m_infoList);
		}

		public string ReportEmergency(string message, Exception e)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Emergency, message, e, this.m_infoList);
		}


		public string ReportAlert(string message)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Alert, message, String.Empty, this.m_infoList);
		}

		public string ReportAlert(string message, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Alert, message, content, this.m_infoList);
		}

		public string ReportAlert(string message, Exception e)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Alert, message, e, this.m_infoList);
		}



		public string ReportCritical(string message)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Critical, message, String.Empty, this.m_infoList);
		}

		public string ReportCritical(string message, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Critical, message, content, this.m_infoList);
		}

		public string ReportCritical(string message, Exception e)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Critical, message, e, this.m_infoList);
		}



		public string ReportError(string message)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Error, message, String.Empty, this.m_infoList);
		}

		public string ReportError(string message, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Error, message, content, this.m_infoList);
		}

		public string ReportError(string message, Exception e)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Error, message, e, this.m_infoList);
		}

		public string ReportWarning(string message)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Warning, message, String.Empty, this.m_infoList);
		}

		public string ReportWarning(string message, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Warning, message, content, this.m_infoList);
		}

		public string ReportWarning(string message, Exception e)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Warning, message, e, this.m_infoList);
		}

		public string ReportNotice(string message)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain,
				this.Source, this.Facility, LogLevel.Notice, message, String.Empty, this.m_infoList);
		}

		public string ReportNotice(string message, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain, this.Source,
				this.Facility, LogLevel.Notice, message, content, this.m_infoList);
		}

		public string ReportNotice(string message, Exception e)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain, this.Source,
				this.Facility, LogLevel.Notice, message, e, this.m_infoList);
		}

		public string ReportNotice(string message, string subDomain, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, subDomain,
				this.Source, this.Facility, LogLevel.Notice, message, content, this.m_infoList);
		}


		public string ReportInformation(string message)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain, this.Source, 
				this.Facility, LogLevel.Information, message, String.Empty, this.m_infoList);
		}

		public string ReportInformation(string message, string subDomain, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, subDomain, this.Source, 
				this.Facility, LogLevel.Information, message, content, this.m_infoList);
		}

		public string ReportInformation(string message, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain, this.Source,
				this.Facility, LogLevel.Information, message, content, this.m_infoList);
		}

		public string ReportInformation(string message, Exception e)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain, this.Source, 
				this.Facility, LogLevel.Information, message, e, this.m_infoList);
		}

		public string ReportDebug(string message)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain, this.Source,
				this.Facility, LogLevel.Debug, message, String.Empty, this.m_infoList);
		}

		public string ReportDebug(string message, string content)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain, this.Source,
				this.Facility, LogLevel.Debug, message, content, this.m_infoList);
		}

		public string ReportDebug(string message, Exception e)
		{
            return SysLogDispatcher.Singleton.Add(this.Domain, this.SubDomain, this.Source, 
				this.Facility, LogLevel.Debug, message, e, this.m_infoList);
		}


		internal static void PublishPreCreateLogItemEvents(string domain, string subDomain, string source, Facility facility,
			LogLevel logLevel, string message, string content)
		{
			if (PreCreateLogItem2 != null || PreCreateLogItem != null)
			{
				PreCreateLogItemArgs args = new PreCreateLogItemArgs();
				args.Domain = domain;
				args.SubDomain = subDomain;
				args.Source = source;
				args.Facility = facility;
				args.LogLevel = logLevel;
				args.Message = message;
				args.Content = content;

                if (PreCreateLogItem != null)
                {
                    PreCreateLogItem(null, args);
                }

				if (PreCreateLogItem2 != null)
				{
                    PreCreateLogItem2(null, args);
				}

			}
		}


		internal static void PublishLogItemCreatedEvents(SysLogItem item)
		{
			if (LogItemCreated2 != null || LogItemCreated != null)
			{
				LogItemCreatedArgs args = new LogItemCreatedArgs();
				args.SysLogItem = item;

				if (LogItemCreated2 != null)
				{
					LogItemCreated2(null, args);
				}

				if (LogItemCreated != null)
				{
					LogItemCreated(null, args);
				}

			}
		}

		public virtual void SendBulkItems(List<SysLogItem> items)
		{
            SysLogDispatcher.Singleton.SendBulkItems(items);
		}


		/// <summary>
		/// Adds URL, referece URL to diagnostic information
		/// </summary>
		protected abstract void AddUserHostInfo();



		/// <summary>
		/// Adds operating system information to diagnostic information
		/// </summary>
		protected abstract void AddOSVersionInfo();



		/// <summary>
		/// Adds process-related information to the diagnostic information
		/// </summary>
		protected abstract void AddProcessInfo();


		/// <summary>
		/// Adds machine-related information
		/// </summary>
		protected abstract void AddMachineInfo();

	}
}
