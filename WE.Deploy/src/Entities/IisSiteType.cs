namespace WE.Deploy.Entities
{
    public enum IisSiteType
    {
        Any,
        NoSsl,
        Ssl,
        // the names the installer (015) uses for the same two values
        Http = NoSsl,
        Https = Ssl
    }
}
