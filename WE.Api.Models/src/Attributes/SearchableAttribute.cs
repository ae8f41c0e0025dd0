namespace WE.Api.Models.Attributes
{
    using System;

    /// <summary>
    /// Defines whether a property is searchable.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class SearchableAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchableAttribute"/> class.
        /// </summary>
        public SearchableAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchableAttribute"/> class.
        /// </summary>
        /// <param name="format"> The format. </param>
        public SearchableAttribute(string format)
        {
            Format = format;
        }

        /// <summary>
        /// Gets the format which can be used when searching/querying values of the property for instance date time format, e.g. yyyy-MM-ddTHH:mm:ss.fffffffzzz.
        /// </summary>
        public string Format { get; }
    }
}
