/*
 * Signals a missing resource and keeps the resource's identifier in Resource for callers to read.
 * The message is either built from that identifier or supplied separately.
 */
using System;

namespace WE.Api.Common.Exceptions
{
    public class ResourceNotFoundException : Exception
    {
        /// <summary>
        /// Resource stays null with this constructor, and the message is just "Not found.".
        /// </summary>
        public ResourceNotFoundException() : base("Not found.")
        {
        }

        public ResourceNotFoundException(string resource) : base($"Not found: {resource}")
        {
            Resource = resource;
        }

        public ResourceNotFoundException(string resource, Exception innerException) : base($"Not found: {resource}", innerException)
        {
            Resource = resource;
        }

        /// <summary>
        /// The message is used exactly as given, and the resource isn't inserted into it.
        /// </summary>
        public ResourceNotFoundException(string resource, string message) : base(message)
        {
            Resource = resource;
        }

        public ResourceNotFoundException(string resource, string message, Exception innerException) : base(message, innerException)
        {
            Resource = resource;
        }

        public string Resource { get; }
    }
}
