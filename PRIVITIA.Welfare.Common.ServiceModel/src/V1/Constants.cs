namespace PRIVITIA.Welfare.Common.ServiceModel.V1
{
    public static class Constants
    {
        /// <summary>
        /// Core namespace for all WFA v1 schema.
        /// </summary>
        public const string XmlNamespaceV1 = "urn:PRIVITIA.Welfare.Common.ServiceModel.V1";
    }
}
