namespace PRIVITIA.Welfare.Common.Meta
{
    /// <summary>
    /// The HTTP method of a <see cref="ConfigurationValueRequest"/>; its name in upper case is the HTTP verb.
    /// </summary>
    public enum RequestMethod
    {
        GET,
        POST,
        PUT,
        /// <summary>Same value as GET.</summary>
        Get = GET,
        /// <summary>Same value as POST.</summary>
        Post = POST
    }
}
