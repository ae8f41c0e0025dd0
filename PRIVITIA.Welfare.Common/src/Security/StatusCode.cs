namespace PRIVITIA.Welfare.Common.Security
{
    /// <summary>
    /// Error ids of security failures, numbered as the HTTP status codes they answer to
    /// </summary>
    public enum StatusCode
    {
        Unauthorized = 401
    }
}
