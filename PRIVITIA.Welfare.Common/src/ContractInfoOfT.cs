namespace PRIVITIA.Welfare.Common
{
    /// <summary>
    /// Provides basic information about an interface famework's ServiceContract interface 
    /// </summary>
    public class ContractInfo<T> : ContractInfo
    {
        public ContractInfo()
            : base(typeof(T))
        {
        }

        /// <summary>
        /// Gets the name of the framework contract type
        /// </summary>
        /// <returns></returns>
        public static string GetName()
        {
            return new ContractInfo<T>().Name;
        }

        /// <summary>
        /// Gets the version of the framework contract type
        /// </summary>
        /// <returns></returns>
        public static int GetVersion()
        {
            return new ContractInfo<T>().Version;
        }
    }
}
