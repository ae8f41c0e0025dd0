namespace WE.Api.Models.V1
{
    /// <summary>
    /// The constants class.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The application programming interface constants.
        /// </summary>
        public static class Api
        {
            /// <summary>
            /// The namespace used in all data contract.
            /// </summary>
            public const string Namespace = "http://www.bramezo.com/we/api/v1";
        }
    }
}
