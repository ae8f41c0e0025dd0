namespace WE.Api.Models.Interfaces
{
    /// <summary>
    /// Marker interface indicating that the implementing object has the deleted property.
    /// Used for filtering deleted objects in get collection methods in services.
    /// </summary>
    public interface IHasDeletedProperty
    {
        /// <summary>
        /// Gets or sets the deleted flag. True if the entity has been deleted.
        /// </summary>
        bool Deleted { get; set; }
    }
}
