namespace WE.Api.Models.Attributes
{
    using System;

    /// <summary>
    /// Defines that a property is not searchable.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class NotSearchableAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotSearchableAttribute"/> class.
        /// </summary>
        public NotSearchableAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotSearchableAttribute"/> class.
        /// </summary>
        /// <param name="message"> The message. </param>
        public NotSearchableAttribute(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Gets the message describing for example why the property is not searchable.
        /// </summary>
        public string Message { get; }
    }
}
