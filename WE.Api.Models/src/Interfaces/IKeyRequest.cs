namespace WE.Api.Models.Interfaces
{
    /// <summary>
    /// Represents a request with key.
    /// </summary>
    public interface IKeyRequest
    {
        /// <summary>
        /// Gets or sets key.
        /// Defines export operation that is requested. Valid values are "logonTypes", "modifiedTime" and "userinfo".
        /// </summary>
        string key { get; set; }
    }
}
