namespace PRIVITIA.Welfare.Common.Meta
{
    /// <summary>
    /// The format of the configuration values a <see cref="ConfigurationValueRequest"/> reads or writes.
    /// The lame url sends the number, the cool url the lower-case name.
    /// </summary>
    public enum ConfigurationValueFormat
    {
        Xml = 0,
        CSV = 1,
        /// <summary>Same value as CSV.</summary>
        Csv = CSV,
        /// <summary>Plain text, as exported to .meta files.</summary>
        Text = 2,
        /// <summary>The meta script language (AddValue, AddMetaKey, ...).</summary>
        MetaScript = 3
    }
}
