using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.ModelBinding;

namespace WE.Api.Common.Exceptions
{
    /// <summary>Represents an <see cref="Exception" /> when model states are invalid.</summary>
    public class InvalidModelException : ArgumentException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidModelException" /> class.
        /// </summary>
        /// <param name="modelStates">State of the models.</param>
        public InvalidModelException(IEnumerable<KeyValuePair<string, ModelState>> modelStates)
        {
            ModelStates = modelStates ?? Enumerable.Empty<KeyValuePair<string, ModelState>>();
        }

        /// <summary>Gets the state of the models which raise exception.</summary>
        public IEnumerable<KeyValuePair<string, ModelState>> ModelStates { get; }
    }
}
