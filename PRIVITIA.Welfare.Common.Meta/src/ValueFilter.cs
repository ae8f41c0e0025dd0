namespace PRIVITIA.Welfare.Common.Meta
{
    /// <summary>
    /// Which values a <see cref="ConfigurationValueRequest"/> reads; sent as the lower-case name.
    /// AllValues (0) is the default and is left out of the cool url.
    /// </summary>
    public enum ValueFilter
    {
        AllValues = 0,
        /// <summary>No filter: no meta key is left out.</summary>
        Ignore,
        Culture,
        Visible,
        Language,
        Country
    }
}
