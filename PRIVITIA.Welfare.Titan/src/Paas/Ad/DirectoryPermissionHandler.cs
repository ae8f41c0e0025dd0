using System;
using System.IO;
using System.Security.AccessControl;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public class DirectoryPermissionHandler
    {
        public static void AddDirectorySecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            try
            {
                // Get a DirectoryInfo object.
                var dInfo = new DirectoryInfo(fileName);

                // Get a DirectorySecurity object that represents the 
                // current security settings.
                var dSecurity = dInfo.GetAccessControl();

                // Add the FileSystemAccessRule to allow access to the directory
                // and its subdirectories.
                // https://msdn.microsoft.com/en-us/library/System.Security.AccessControl.FileSystemRights.aspx
                dSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
                dSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, controlType));

                // Set the new access settings.
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Couldn't add access rule<{0} {1}> for user<{2}>: {3}", controlType.ToString(), rights.ToString(), account, ex.Message));
            }
        }

        public static void RemoveDirectorySecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            try
            {
                // Get a DirectoryInfo object.
                var dInfo = new DirectoryInfo(fileName);

                // Get a DirectorySecurity object that represents the 
                // current security settings.
                var dSecurity = dInfo.GetAccessControl();

                // Remove the FileSystemAccessRule from the security settings.
                // https://msdn.microsoft.com/en-us/library/System.Security.AccessControl.FileSystemRights.aspx
                dSecurity.RemoveAccessRule(new FileSystemAccessRule(account, rights, controlType));

                dSecurity.RemoveAccessRule(new FileSystemAccessRule(account, rights, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, controlType));

                // Set the new access settings.
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Couldn't remove access rule<{0} {1}> for user<{2}>: {3}", controlType.ToString(), rights.ToString(), account, ex.Message));

            }
        }

    }
}
