namespace PRIVITIA.Welfare.Common.ServiceModel.V2
{
    public static class Constants
    {
        /// <summary>
        /// Core namespace for all WFA v2 schema.
        /// </summary>
        public const string XmlNamespaceV2 = "urn:PRIVITIA.Welfare.Common.ServiceModel.V2";
    }
}
