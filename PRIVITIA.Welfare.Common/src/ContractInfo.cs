using System;
using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Common
{
    /// <summary>
    /// Provides basic information about an interface famework's ServiceContract interface 
    /// </summary>
    public class ContractInfo
    {
        /// <summary>
        /// Gets the interface type
        /// </summary>
        public Type Contract { get; private set; }

        /// <summary>
        /// Get whether the contract interface has a version number
        /// </summary>
        public bool HasVersion
        {
            get { return Version != -1; }
        }

        /// <summary>
        /// Gets the name of the contract interface
        /// 
        /// Strips any leading I's from interfaces
        /// </summary>
        public string Name
        {
            get
            {
                var val = Contract.Name;
                if (Contract.IsInterface && val.StartsWith("I", StringComparison.OrdinalIgnoreCase))
                    return val.Substring(1);
                return val;
            }
        }

        /// <summary>
        /// Gets the version of the contract (based on a .V%d% naming convention in the interface's namespace)
        /// </summary>
        public int Version
        {
            get
            {
                var result = Regex.Match(Contract.Namespace ?? string.Empty, @"\.V(\d+)\.{0,1}", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
                if (!result.Success)
                    return -1;
                return Convert.ToInt32(result.Groups[1].Value);
            }
        }

        public ContractInfo(Type contract)
        {
            if (contract == null) throw new ArgumentNullException("contract");
            Contract = contract;
        }

        /// <summary>
        /// Gets the name of the framework contract type
        /// </summary>
        /// <param name="contract"></param>
        /// <returns></returns>
        public static string GetName(Type contract)
        {
            return new ContractInfo(contract).Name;
        }

        /// <summary>
        /// Gets the version of the framework contract type
        /// </summary>
        /// <param name="contract"></param>
        /// <returns></returns>
        public static int GetVersion(Type contract)
        {
            return new ContractInfo(contract).Version;
        }
    }
}
