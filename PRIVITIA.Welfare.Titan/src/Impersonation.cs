/*
 * Runs code under another domain account's network credentials for as long as an instance lives.
 * The constructor logs on through LogonUser with the new-credentials logon type and impersonates
 * the returned token on the current thread. Dispose undoes that impersonation and closes the token
 * handle.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace PRIVITIA.Welfare.Titan
{
    /// <summary>
    /// Acts as the given domain user until disposed: the credentials are used for outgoing network
    /// access (e.g. home directories on a file share), as LOGON32_LOGON_NEW_CREDENTIALS does.
    /// </summary>
    public sealed class Impersonation : IDisposable
    {
        private const int Logon32LogonNewCredentials = 9;
        private const int Logon32ProviderWinnt50 = 3;

        private IntPtr _token;
        private WindowsImpersonationContext _context;

        public Impersonation(string domain, string user, string password)
        {
            // If the logon fails, the constructor throws, nothing is impersonated, and no instance
            // exists to dispose.
            if (!LogonUser(user, domain, password, Logon32LogonNewCredentials, Logon32ProviderWinnt50, out _token))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Unable to log on as " + domain + "\\" + user);
            }
            _context = WindowsIdentity.Impersonate(_token);
        }

        public void Dispose()
        {
            // Undo runs before CloseHandle, so the thread reverts while the token is still open;
            // nulling or zeroing each field makes a second Dispose do nothing.
            if (_context != null)
            {
                _context.Undo();
                _context = null;
            }
            if (_token != IntPtr.Zero)
            {
                CloseHandle(_token);
                _token = IntPtr.Zero;
            }
        }

        /// <summary>
        /// SetLastError = true is what lets Marshal.GetLastWin32Error in the constructor report
        /// LogonUser's own error code.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
