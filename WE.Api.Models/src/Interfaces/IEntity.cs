namespace WE.Api.Models.Interfaces
{
    /// <summary>
    /// Represents an API approved entity.
    /// </summary>
    public interface IEntity<TKey>
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        TKey Id { get; set; }
    }
}
