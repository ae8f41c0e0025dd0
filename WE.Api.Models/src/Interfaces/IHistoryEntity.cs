namespace WE.Api.Models.Interfaces
{
    using System;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Represents an approved history entity with system start and end timestamps.
    /// </summary>
    public interface IHistoryEntity
    {
        /// <summary>
        /// Gets or sets the datetime the entity is valid since.
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd HH:mm:ss.fffffff")]
        DateTime SystemStartTime { get; set; }

        /// <summary>
        /// Gets or sets the datetime the entity is valid until.
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd HH:mm:ss.fffffff")]
        DateTime? SystemEndTime { get; set; }
    }
}
