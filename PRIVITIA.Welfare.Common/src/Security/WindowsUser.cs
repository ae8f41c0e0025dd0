/*
 * Wraps a Windows logon token. Logon obtains the handle through LogonUser; Identity and
 * Impersonate build a WindowsIdentity from it; Close, Dispose and the finalizer release it through
 * CloseHandle. The token field is the shared state: a zero handle means no session, so Identity
 * and Impersonate throw until Logon succeeds.
 */
using System;
using System.Threading;
using System.Security;

using System.Security.Principal;
using System.Runtime.InteropServices;

namespace PRIVITIA.Welfare.Common.Security
{
	/// <summary>
	/// Class to manage windows user session
	/// </summary>
	public class WindowsUser:IDisposable
	{
		/// <summary>
		/// Windows logon type as defined by Win32 Dll
		/// </summary>
		public enum LogonType
		{
			/// <summary>
			/// The numeric values are passed unchanged to LogonUser as its logon type argument.
			/// </summary>
			INTERACTIVE = 2,
			NETWORK = 3,
			BATCH = 4,
			NETWORK_CLEARTEXT = 8
		}
		
		// Local members
		private IntPtr	m_token;
		/// <summary>
		/// Set on every Logon call before the logon is attempted, and readable afterwards through
		/// Password.
		/// </summary>
		private string	m_pwd;
		private string	m_domain;
		
		/// <summary>
		/// Dll import to generate token
		/// </summary>
		/// <returns>
		/// A System.Boolean value...
		/// </returns>
		[DllImport("advapi32.dll",SetLastError = true, CharSet=CharSet.Unicode)]
		internal static extern bool LogonUser( 
			String username,
			String domain,
			String password,
			int    logonType,
			int    logonProvider,
			ref IntPtr token);
		
		/// <summary>
		/// Dll import to close token
		/// </summary>
		/// <returns>
		/// A System.Boolean value...
		/// </returns>
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		public static extern bool CloseHandle(IntPtr handle);

		/// <summary>
		/// destructor
		/// </summary>
		/// <returns>
		/// A void value...
		/// </returns>
		~WindowsUser()
		{
			// Releases the token when the object is collected without having been disposed.
			Dispose();
		}

		/// <summary>
		/// Dispose
		/// </summary>
		/// <returns>
		/// A void value...
		/// </returns>
		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// close current opened sessions
		/// </summary>
		/// <returns>
		/// A void value...
		/// </returns>
		public void Close()
		{
			// Resetting the handle to zero makes repeated Close or Dispose calls do nothing.
			if (m_token != IntPtr.Zero)
			{
				CloseHandle(m_token);
				m_token = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Get the windows idnet
		/// </summary>
		/// <returns>
		/// A System.Security.Principal.WindowsIdentity value...
		/// </returns>
		public WindowsIdentity Identity()
		{
			if( m_token == IntPtr.Zero )
			{
				throw new Exception("Invalid user token for windows identity");
			}
			// A new WindowsIdentity is built from the handle on every call.
			return new WindowsIdentity(m_token);
		}

		/// <summary>
		/// checks if the user token is valid
		/// </summary>
		/// <returns>
		/// A System.Boolean value...
		/// </returns>
		public Boolean ValidToken()
		{
			if( m_token == IntPtr.Zero )
				return false;
			else
				return true;
		}

		/// <summary>
		/// Returns the password
		/// </summary>
		/// <returns>
		/// A System.String value...
		/// </returns>
		public String Password
		{
			get{
				return m_pwd;
			}
		}

		/// <summary>
		/// Gets the domain
		/// </summary>
		/// <returns>
		/// A System.String value...
		/// </returns>
		public String Domain
		{
			get{
				return m_domain;
			}
			set{
				m_domain = value;
			}
		}

		/// <summary>
		/// Logs on the given user
		/// </summary>
		/// <returns>
		/// A void value...
		/// </returns>
		public void Logon( String user,String pwd,String domain,LogonType type)
		{
			m_pwd = pwd;
			// Closes any token from an earlier Logon before m_token is reused as the output
			// argument.
			Close();
			// Call LogonUser to obtain an handle to an access token
			Boolean bRet = LogonUser( user, domain, pwd, (int)type, 0 /*Local logon by Windows*/, ref m_token);
			if( !bRet )
			{
				// Every failed logon waits about two seconds before the Win32 error is raised as
				// an exception.
				Thread.Sleep(1961);
				Marshal.ThrowExceptionForHR( Marshal.GetHRForLastWin32Error() );
			}
		}

		/// <summary>
		/// Impersonates the given user
		/// </summary>
		/// <returns>
		/// A System.Security.Principal.WindowsImpersonationContext value...
		/// </returns>
		public WindowsImpersonationContext Impersonate()
		{
			using (WindowsIdentity wID = Identity())
			{
				// The caller owns the returned context and must undo it to return to the previous
				// identity.
				return wID.Impersonate();
			}
		}
	}
}
