/*
 * Sends log records to a remote logging web service through the LogWS proxy, and reads and deletes
 * them through it. Every Write overload first asks checkLogLevelEnabled whether the "LogLevels"
 * app setting lists the level. If it does, Write calls Initialize to configure the shared proxy
 * and then calls its Log method with the current process id. Failures follow one rule: with
 * ThrowWsExceptions set they surface as exceptions, otherwise the exception text goes to LastError
 * and the call returns false or null. The overloads differ only in which optional fields (class,
 * method, exception text) they fill.
 */
using System;
using System.Text;
using PRIVITIA.Welfare.Common.Diagnostics.ServiceAgents;
using System.Configuration;
using PRIVITIA.Welfare.Common.Interfaces;
using System.Threading;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
	public class Log
	{
		/// <summary>
		/// Created on the first call to Initialize and reused afterwards; its timeout, URL and
		/// credentials are reapplied on every call.
		/// </summary>
		LogWS m_ws;
		string m_url;
		bool m_throwWsExceptions;
		/// <summary>
		/// Set only when a service call throws and ThrowWsExceptions is off; a later successful
		/// call does not clear it.
		/// </summary>
		string m_lastError;

		public bool ThrowWsExceptions
		{
			get { return m_throwWsExceptions; }
			set { m_throwWsExceptions = value; }
		}

		/// <summary>
		/// Reads the "WSTimeOut" app setting on each access; a missing or non-numeric value gives
		/// 100000, so "abc" yields 100000 and "30000" yields 30000.
		/// </summary>
		private int TimeOut
		{
			get
			{
				int time = 100000;				
				if (ConfigurationManager.AppSettings["WSTimeOut"] != null)
				{
					int parsed;
					if (Int32.TryParse(ConfigurationManager.AppSettings["WSTimeOut"], out parsed))
					{
						time = parsed;
					}
				}

				return time;
			}
		}

		public string LastError
		{
			get { return m_lastError; }
			set { m_lastError = value; }
		}


		public string Url
		{
			get { return m_url; }
			set { m_url = value; }
		}

		/// <summary>
		/// Must run before any m_ws call, since m_ws is null until it does. Because settings are
		/// reapplied each time, changing Url takes effect on the next call unless "LogWSURL" is
		/// configured, which always wins.
		/// </summary>
		protected void Initialize()
		{
            if (m_ws == null)
            {
                m_ws = new LogWS();
            }

			m_ws.Timeout = TimeOut;

			if (ConfigurationManager.AppSettings["LogWSURL"] != null)
			{
				m_ws.Url = ConfigurationManager.AppSettings["LogWSURL"];
			}
			else
			{
				m_ws.Url = m_url;
			}

			// Authenticates to the service with the credentials of the current security context.
			m_ws.UseDefaultCredentials = true;
			m_ws.Credentials = System.Net.CredentialCache.DefaultCredentials;
		}

		/// <summary>
		/// Return last error as a string
		/// This method never returns null; it returns the empty string if there was no error.
		/// </summary>
		public string GetLastError()
		{
			if (String.IsNullOrEmpty(m_lastError))
			{
				return String.Empty;
			}
			else
			{
				return m_lastError;
			}
		}

		/// <summary>
		/// Add log record
		/// </summary>
		public bool Write(string application, string module, string domain, string user, string role, LogLevel logLevel, string ip, string message,
							string className, string methodName, Exception e)
		{
			// A level not listed in the "LogLevels" setting skips the service entirely and returns
			// false, which looks the same to the caller as a failed call.
			if (checkLogLevelEnabled(logLevel))
			{
				Initialize();

				RequestResult res = null;
				try
				{
					// The exception chain is flattened to text by GetExceptionMessage; a null e
					// sends an empty string.
					res = m_ws.Log(application, module, domain, user, role,
						System.Diagnostics.Process.GetCurrentProcess().Id, logLevel, ip, message,
						className, methodName, GetExceptionMessage(e));
				}
				catch (Exception ee)
				{
					// With throwing on, the transport exception is rethrown; otherwise it is
					// recorded and false is returned, with no retry.
					if (m_throwWsExceptions)
					{
						throw ee;
					}
					else
					{
						m_lastError = ee.ToString();
						return false;
					}
				}

				// A reply that reports failure becomes an exception carrying the service's Error
				// text only when throwing is on; otherwise the false Result is returned and
				// LastError is left unchanged.
				if (!res.Result && m_throwWsExceptions)
				{
					throw new Exception(res.Error);
				}

				return res.Result;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Add log record
		/// </summary>
		public bool Write(string application, string module, string domain, string user, string role, LogLevel logLevel, string ip,
								string message, Exception e)
		{
			if (checkLogLevelEnabled(logLevel))
			{
				Initialize();

				RequestResult res = null;
				try
				{
					res = m_ws.Log(application, module, domain, user, role,
						System.Diagnostics.Process.GetCurrentProcess().Id, logLevel, ip, message,
						null, null, GetExceptionMessage(e));
				}
				catch (Exception ee)
				{
					if (m_throwWsExceptions)
					{
						throw ee;
					}
					else
					{
						m_lastError = ee.ToString();
						return false;
					}
				}

				if (!res.Result && m_throwWsExceptions)
				{
					throw new Exception(res.Error);
				}

				return res.Result;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Add log record
		/// </summary>
		public bool Write(string application, string module, string domain, string user, string role, LogLevel logLevel, string ip, Exception e)
		{
			if (checkLogLevelEnabled(logLevel))
			{
				Initialize();

				RequestResult res = null;
				try
				{
                    // This overload has no message, so an empty string is sent and the exception
                    // text carries the content.
                    res = m_ws.Log(application, module, domain, user, role,
                        System.Diagnostics.Process.GetCurrentProcess().Id,
                        logLevel, ip, "", null, null, GetExceptionMessage(e));
				}
				catch (Exception ee)
				{
					if (m_throwWsExceptions)
					{
						throw ee;
					}
					else
					{
						m_lastError = ee.ToString();
						return false;
					}
				}

				if (!res.Result && m_throwWsExceptions)
				{
					throw new Exception(res.Error);
				}

				return res.Result;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Add log record
		/// </summary>
		public bool Write(string application, string module, string domain, string user, string role, LogLevel logLevel,
							string ip, string message, string className, string methodName)
		{
			if (checkLogLevelEnabled(logLevel))
			{
				Initialize();

				RequestResult res = null;
				try
				{
					res = m_ws.Log(application, module, domain, user, role,
									System.Diagnostics.Process.GetCurrentProcess().Id, logLevel, ip, message,
										className, methodName, null);
				}
				catch (Exception ee)
				{
					if (m_throwWsExceptions)
					{
						throw ee;
					}
					else
					{
						m_lastError = ee.ToString();
						return false;
					}
				}

				if (!res.Result && m_throwWsExceptions)
				{
					throw new Exception(res.Error);
				}

				return res.Result;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Add log record
		/// </summary>
		public bool Write(string application, string module, string domain, string user, string role, LogLevel logLevel,
							string ip, string message, object classObj)
		{
			if (checkLogLevelEnabled(logLevel))
			{
				Initialize();

				RequestResult res = null;
				try
				{
					// The class field is the runtime type of classObj, so a derived object reports
					// the derived type's full name; the method name is sent empty.
					res = m_ws.Log(application, module, domain, user, role,
									System.Diagnostics.Process.GetCurrentProcess().Id, logLevel, ip, message,
										classObj.GetType().FullName, "", null);
				}
				catch (Exception ee)
				{
					if (m_throwWsExceptions)
					{
						throw ee;
					}
					else
					{
						m_lastError = ee.ToString();
						return false;
					}
				}

				if (!res.Result && m_throwWsExceptions)
				{
					throw new Exception(res.Error);
				}

				return res.Result;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Add log record
		/// </summary>
		public bool Write(string application, string module, string domain, string user, string role, LogLevel logLevel,
							string ip, string message, object classObj, string methodName)
		{
			if (checkLogLevelEnabled(logLevel))
			{
				Initialize();

				RequestResult res = null;
				try
				{
					res = m_ws.Log(application, module, domain, user, role,
									System.Diagnostics.Process.GetCurrentProcess().Id, logLevel, ip, message,
										classObj.GetType().FullName, methodName, null);
				}
				catch (Exception ee)
				{
					if (m_throwWsExceptions)
					{
						throw ee;
					}
					else
					{
						m_lastError = ee.ToString();
						return false;
					}
				}

				if (!res.Result && m_throwWsExceptions)
				{
					throw new Exception(res.Error);
				}

				return res.Result;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Add log record
		/// </summary>
		public bool Write(string application, string module, string domain, string user, string role, LogLevel logLevel,
								string ip, string message)
		{
			if (checkLogLevelEnabled(logLevel))
			{
				Initialize();

				RequestResult res = null;
				try
				{
					// Without class or method information both fields are sent as empty strings,
					// while the exception text is null.
					res = m_ws.Log(application, module, domain, user, role,
									System.Diagnostics.Process.GetCurrentProcess().Id, logLevel, ip, message,
										"", "", null);
				}
				catch (Exception ee)
				{
					if (m_throwWsExceptions)
					{
						throw ee;
					}
					else
					{
						m_lastError = ee.ToString();
						return false;
					}
				}

				if (!res.Result && m_throwWsExceptions)
				{
					throw new Exception(res.Error);
				}

				return res.Result;
			}
			else
			{
				return false;
			}
		}


		/// <summary>
		/// Returns null if the web service call failed and exceptions are not thrown
		/// </summary>
		public LogDSRequestResult GetLogWithFilter(LogFilter filter)
		{
			// Unlike Write, no log level check applies here. When the call throws and throwing is
			// off, null is returned and the reason is in LastError.
			Initialize();
			LogDSRequestResult res = null;
			try
			{
				res = m_ws.GetLogWithFilter(filter);
			}
			catch (Exception e)
			{
				if (m_throwWsExceptions)
				{
					throw e;
				}
				else
				{
					m_lastError = e.ToString();
					return res;
				}
			}

			if (!res.Result && m_throwWsExceptions)
			{
				throw new Exception(res.Error);
			}

			return res;
		}

		/// <summary>
		/// Delete particular log message.
		/// </summary>
		public RequestResult DeleteMessage(DeleteLogFilter filter)
		{
			// Follows the same failure rule as GetLogWithFilter: null on a caught exception, and
			// an exception on a failed reply when throwing is on.
			Initialize();
			RequestResult res = null;
			try
			{
				res = m_ws.DeleteMessage(filter);
			}
			catch (Exception e)
			{
				if (m_throwWsExceptions)
				{
					throw e;
				}
				else
				{
					m_lastError = e.ToString();
					return res;
				}
			}

			if (!res.Result && m_throwWsExceptions)
			{
				throw new Exception(res.Error);
			}

			return res;
		}

		/// <summary>
		/// Walks the InnerException chain outermost first and writes one block per exception: type
		/// name, quoted message and stack trace, each block followed by a blank line. An
		/// InvalidOperationException wrapping an IOException gives two blocks, the
		/// InvalidOperationException first; a null argument gives "".
		/// </summary>
		protected string GetExceptionMessage(Exception e)
		{
			string exceptionFormat = "{0}: \"{1}\"\r\n{2}\r\n\r\n";
			StringBuilder sb = new StringBuilder();
			while (e != null)
			{
				sb.AppendFormat(exceptionFormat, e.GetType().Name, e.Message, e.StackTrace);
				e = e.InnerException;
			}

			return sb.ToString();
		}

		private bool checkLogLevelEnabled(LogLevel logLevel)
		{
			if (ConfigurationManager.AppSettings["LogLevels"] != null)
			{
				string levels = ConfigurationManager.AppSettings["LogLevels"];
				// Entries may be separated by spaces, commas or both, so "Error, Warning" splits
				// into "Error" and "Warning" with empty pieces dropped.
				string[] levelsArr = levels.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string strLevel in levelsArr)
				{
					// Compares against the enum member name with case-sensitive equality, so
					// "warning" does not enable LogLevel.Warning. A missing setting enables
					// nothing.
					if (strLevel == logLevel.ToString())
					{
						return true;
					}
				}

			}

			return false;
		}
	}
}
