namespace PRIVITIA.Welfare.Common.Meta
{
    /// <summary>
    /// The url style of a <see cref="ConfigurationValueRequest"/>.
    /// </summary>
    public enum RestCallFormat
    {
        /// <summary>Path-style url: REST/domain/culture/key parts.</summary>
        Cool,
        /// <summary>Api url with query string: api/Values/projection, api/Values/inject, api/schema/projection.</summary>
        Lame,
        /// <summary>Same value as Cool.</summary>
        Rest = Cool,
        /// <summary>Same value as Lame.</summary>
        Https = Lame
    }
}
