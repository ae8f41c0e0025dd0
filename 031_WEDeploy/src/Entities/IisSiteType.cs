namespace WE.Deploy.Entities
{
    public enum IisSiteType
    {
        Any,
        NoSsl,
        Ssl
    }
}
