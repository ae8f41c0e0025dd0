using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.DirectoryServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public class CustomerHandler
    {
        /// <summary>
        /// Creates distribution structure for a new municipality.
        /// 
        ///     - Creates organizational units
        ///     - Creates associated groups
        ///     - Creates service account
        /// </summary>
        /// <param name="adSettings">AD variables</param>
        /// <param name="customerCode"></param>
        /// <param name="rootShare"></param>
        public static void AddNewCustomer(AdSettings adSettings, string customerCode, string rootShare)
        {
            ValidateParameters(adSettings.DnsConnectString, adSettings.User, adSettings.Password, adSettings.EnvironmentType, adSettings.CustomerName,
                customerCode, rootShare);
            Console.WriteLine("Validated parameters");

            var root = AdHandler.GetDirectoryEntry(string.Format("LDAP://{0}", adSettings.DnsConnectString),
                adSettings.DnsConnectString, adSettings.User, adSettings.Password);

            // Root
            var organizationalUnitCustomer = AdHandler.AddOrganizationalUnit(AdHandler.GetOrganizationalUnit(root, "Customers"), adSettings.CustomerName);
            Console.WriteLine("Added OU "+adSettings.CustomerName);

            // Groups
            var organizationalUnitCustomerGroup = AdHandler.AddOrganizationalUnit(organizationalUnitCustomer, "Groups");
            Console.WriteLine("Added OU Groups");
            var organizationalUnitCustomerShare = AdHandler.AddOrganizationalUnit(AdHandler.GetOrganizationalUnit(root, new List<string> { "Groups", "Share" }), adSettings.CustomerName);
            Console.WriteLine("Added OU "+adSettings.CustomerName+"in OU Share");
            var organizationalUnitApplicationGroup = AdHandler.GetOrganizationalUnit(root, new List<string> { "Groups", "Application" });

            // Users
            var organizationalUnitCustomerUsers = AdHandler.AddOrganizationalUnit(organizationalUnitCustomer, GetUsersOrganizationalUnitName(adSettings.EnvironmentType));

            // Group ALL_xxx_ddd (ddd = Dev/Acc/Prod)
            var groupAll = AdHandler.AddGroup(organizationalUnitCustomerGroup, string.Format("All_{0}_{1}", customerCode, adSettings.EnvironmentType));
            AdHandler.AddGroupMember(AdHandler.GetGroup(organizationalUnitApplicationGroup, "grp-ctx-xa_UPM"), groupAll);
            Console.WriteLine("Added member {0} to group {1}", groupAll.Name, AdHandler.GetGroup(organizationalUnitApplicationGroup, "grp-ctx-xa_UPM").Name);

            AdHandler.AddGroupMember(AdHandler.GetGroup(organizationalUnitApplicationGroup, string.Format("grp-app-procapita_{0}", adSettings.EnvironmentType.ToLower())), groupAll);
            Console.WriteLine("Added member {0} to group {1}", groupAll.Name, AdHandler.GetGroup(organizationalUnitApplicationGroup, string.Format("grp-app-procapita_{0}", adSettings.EnvironmentType.ToLower())).Name);

            // Group lcdbfil-13-250 xxx ddd _WriteAccess
            var groupWrite = AdHandler.AddGroup(organizationalUnitCustomerShare, string.Format("lcdbfil-13-250_{0}{1}_WriteAccess", adSettings.CustomerName, adSettings.EnvironmentType));
            Console.WriteLine("Added group {0}", string.Format("lcdbfil-13-250_{0}{1}_WriteAccess", adSettings.CustomerName, adSettings.EnvironmentType));

            // Service account
            var organizationalUnitCustomerAccounts = AdHandler.AddOrganizationalUnit(AdHandler.GetOrganizationalUnit(root, "Accounts"), "TeisService");
            const string teisAdm = "TeisADM";

            var adminGroupPrefix = string.Format("{0} {1}", adSettings.CustomerName, adSettings.EnvironmentType);
            var serviceDisplayName = string.Format("{0} {1}", teisAdm, adminGroupPrefix);
            var serviceLogonName = string.Format("svc_teis{0}{1}", customerCode, adSettings.EnvironmentType);
            var servicePassword = GeneratePassword(5, 5, 5);

            var savePassword = !AdHandler.HasUser(organizationalUnitCustomerAccounts, serviceDisplayName);
            var serviceTeis = AdHandler.AddServiceUser(organizationalUnitCustomerAccounts, serviceDisplayName, adSettings.DnsConnectString, teisAdm,
                adminGroupPrefix, serviceLogonName, servicePassword, null);
            Console.WriteLine("Added service account TeisService");

            if (savePassword)
            {
                // Save password
                SavePassword(serviceLogonName, servicePassword);
            }

            // Member to group Delegation
            var organizationalUnitForGroups = AdHandler.GetOrganizationalUnit(root, new List<string> { "Groups", "Delegation" });
            var groupAdmin = AdHandler.GetGroup(organizationalUnitForGroups,
                string.Format("grp-deleg-srv-lcteis-10-{0}-admin",
                    (adSettings.EnvironmentType.ToLower().Equals("prod") ? "11" : "10")));

            AdHandler.AddGroupMember(groupAdmin, serviceTeis);
            AdHandler.AddGroupMember(groupWrite, serviceTeis);
            Console.WriteLine("Added service account to "+groupAdmin.Name);

            // Create dir structure
            DirectoryCopy(GetFolderTemplateDirectory(rootShare), GetCustomerRootShare(rootShare, adSettings.CustomerName, adSettings.EnvironmentType), true);

            // Group -> lcdbfilknd-13-250 <Knd> ddd _WriteAccess
            DirectoryPermissionHandler.AddDirectorySecurity(
                GetCustomerRootShare(rootShare, adSettings.CustomerName, adSettings.EnvironmentType),
                string.Format("lcdbfil-13-250_{0}{1}_WriteAccess", adSettings.CustomerName, adSettings.EnvironmentType),
                FileSystemRights.Modify, AccessControlType.Allow);
            Console.WriteLine("Gave write access");

                        // Group -> All_xxx_ddd
                        DirectoryPermissionHandler.AddDirectorySecurity(
                            GetCustomerClientShare(rootShare, adSettings.CustomerName, adSettings.EnvironmentType), 
                            string.Format("All_{0}_{1}", customerCode, adSettings.EnvironmentType),
                            FileSystemRights.ReadAndExecute, AccessControlType.Allow);
        }

        /// <summary>
        /// Provides ou name depending on environment type
        /// </summary>
        /// <param name="environmentType">Development/Test/Production</param>
        /// <returns>An appropriate name for ou</returns>
        private static string GetUsersOrganizationalUnitName(string environmentType)
        {
            return string.IsNullOrWhiteSpace(environmentType) ? null :
                environmentType.ToLower().Equals("prod") ? "Users" :string.Format("Users{0}", environmentType);
        }

        /// <summary>
        /// Create a directory copy of FolderTemplate
        /// </summary>
        /// <param name="sourceDirectory">Source folder</param>
        /// <param name="destinationDirectory">Destination folder</param>
        /// <param name="copySubDirectories">Indicates whether to copy the sub directories.</param>
        private static void DirectoryCopy(string sourceDirectory, string destinationDirectory, bool copySubDirectories)
        {
            var dir = new DirectoryInfo(sourceDirectory);
            var dirs = dir.GetDirectories();

            // If the source directory does not exist, throw an exception.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirectory);
            }

            // If the destination directory does not exist, create it.
            if (!Directory.Exists(destinationDirectory))
            {
                Directory.CreateDirectory(destinationDirectory);
            }

            // Get the file contents of the directory to copy.
            foreach (FileInfo file in dir.GetFiles())
            {
                var temppath = Path.Combine(destinationDirectory, file.Name);

                // If the destination file does not exist, copy the file
                if (!File.Exists(temppath))
                {
                    file.CopyTo(temppath, false);
                }
            }

            // If copySubDirs is true, copy the subdirectories.
            if (copySubDirectories)
            {
                // Copy the subdirectories.
                foreach (var subdir in dirs)
                {
                    var temppath = Path.Combine(destinationDirectory, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, true);
                }
            }
        }

        private static string GetCustomerRootShare(string rootShare, string customerName, string environmentType)
        {
            return Path.GetFullPath(string.Format("{0}\\{1}", rootShare, customerName));
        }

        private static string GetCustomerClientShare(string rootShare, string customerName, string environmentType)
        {
            return Path.GetFullPath(string.Format("{0}\\{1}\\Client\\", rootShare, customerName));
        }

        private static string GetCustomerAgentShare(string rootShare, string customerName, string environmentType)
        {
            return Path.GetFullPath(string.Format("{0}\\{1}\\Agent\\", rootShare, customerName));
        }

        private static string GetFolderTemplateDirectory(string rootShare)
        {
            return Path.GetFullPath(string.Format("{0}\\FOLDER TEMPLATE\\", rootShare));
        }

        private static void SavePassword(string userName, string password)
        {
            var assemblyFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var passwordFilePath = string.Format("{0}\\{1}.txt", assemblyFolderPath, userName);

            var fileSecurity = new FileSecurity();
            fileSecurity.SetAccessRuleProtection(true, false);
            fileSecurity.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));

            File.Open(passwordFilePath, FileMode.OpenOrCreate).Dispose();
            File.SetAccessControl(passwordFilePath, fileSecurity);

            using (StreamWriter outputFile = new StreamWriter(
                File.Open(passwordFilePath, FileMode.OpenOrCreate), Encoding.Default))
            {
                outputFile.WriteLine(password);
            }
        }

        /// <summary>
        /// This function generates a password with the required number of characters and returns it as a string.
        /// The Lowercount parameter allow to define how many lower case characters you’d like to include in the password.
        /// The Uppercount parameter allow to define how many upper case characters you’d like to include in the password.
        /// The Numericount allow to define how many numeric characters you’d like to include in the password.
        /// If you won’t use all the parameters, set them to zero - no characters of the corresponding type will be included.
        /// Special characters are not included in the generated password
        /// Examles: 
        ///     GeneratePassword(4, 2, 2) - generates a password with a total of 8 characters,
        ///     GeneratePassword(10, 0, 0) - generates a password with a total of 10 lower case characters,
        /// </summary>
        /// <param name="lowercase">Number of lower case characters in password</param>
        /// <param name="uppercase">Number of upper case characters in password</param>
        /// <param name="numerics">Number of numeric characters in password</param>
        /// <returns>A random password that conforms to the selection</returns>
        private static string GeneratePassword(int lowercase, int uppercase, int numerics)
        {
            using (var rnd = RandomNumberGenerator.Create())
            {
                var lowerCaseChars = "abcdefghijklmnopqrstuvwxyz";
                var upperCaseChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                var numericChars = "0123456789";

                var password = "!";

                for (var i = 1; i <= lowercase; i++)
                {
                    password = password.Insert(NextRandom(rnd, password.Length), lowerCaseChars[NextRandom(rnd, lowerCaseChars.Length)].ToString());
                }

                for (var i = 1; i <= uppercase; i++)
                {
                    password = password.Insert(NextRandom(rnd, password.Length), upperCaseChars[NextRandom(rnd, upperCaseChars.Length)].ToString());
                }

                for (var i = 1; i <= numerics; i++)
                {
                    password = password.Insert(NextRandom(rnd, password.Length), numericChars[NextRandom(rnd, numericChars.Length)].ToString());
                }

                return password.Replace("!", string.Empty);
            }
        }

        private static int NextRandom(RandomNumberGenerator rnd, int maxValue)
        {
            var bytes = new byte[4];
            rnd.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
        }

        private static void ValidateParameters(string domain, string user, string password, string environmentType, string customerName,
            string customerCode, string rootShare)
        {
            if (string.IsNullOrWhiteSpace(domain))
            {
                throw new Exception("Domain parameter can't be empty!");
            }

            if (string.IsNullOrWhiteSpace(user))
            {
                throw new Exception("User parameter can't be empty!");
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                throw new Exception("Password parameter can't be empty!");
            }

            if (string.IsNullOrWhiteSpace(environmentType))
            {
                throw new Exception("Environment type parameter can't be empty!");
            }

            if (string.IsNullOrWhiteSpace(customerName))
            {
                throw new Exception("Customer name parameter can't be empty!");
            }

            if (string.IsNullOrWhiteSpace(customerCode))
            {
                throw new Exception("Municipality code parameter can't be empty!");
            }

            if (string.IsNullOrWhiteSpace(rootShare))
            {
                throw new Exception("Root share parameter can't be empty!");
            }
        }
    }
}
