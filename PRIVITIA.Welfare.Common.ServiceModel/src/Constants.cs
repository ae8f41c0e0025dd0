namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public static class Constants
    {
        /// <summary>
        /// Core namespace for all WFA v1 schema.
        /// </summary>
        public const string HeaderNamespaceV1 = V1.Constants.XmlNamespaceV1;

        public const string HeaderNamespaceV2 = V2.Constants.XmlNamespaceV2;

        /// <summary>
        /// The user context element is in the <see cref="HeaderNamespaceV1"/> namespace.
        /// </summary>
        public const string UserContext = "UserContext";

        public const string WorkingContext = "WorkingContext";

        public const string ApplicationAuthorization = "ApplicationAuthorization";

        public const string FaultContract = "FaultContract";

        /// <summary>
        /// The Ciceron role header contains the expected role for a signed provider on a particular operation.
        /// </summary>
        public const string CiceronSecurityRole = "CiceronSecurityRole";

        /// <summary>
        /// The DoLog header controls whether the activity related to an operation
        /// should be logged to the server's file configured file system or database.
        /// <see cref="HeaderNamespaceV1"/>
        /// </summary>
        public const string DoLog = "DoLog";
    }
}
