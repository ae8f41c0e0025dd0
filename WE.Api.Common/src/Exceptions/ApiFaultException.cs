using System;
using System.Net;
using WE.Api.Models.V1.Faults;

namespace WE.Api.Common.Exceptions
{
    /// <summary>Generic fault exception for Web Express API.</summary>
    public class ApiFaultException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApiFaultException" /> class.
        /// </summary>
        /// <param name="apiFault">The fault.</param>
        public ApiFaultException(ApiFault apiFault) : base(apiFault?.Message)
        {
            ApiFault = apiFault ?? throw new ArgumentNullException(nameof(apiFault));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiFaultException" /> class.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="message">The message.</param>
        public ApiFaultException(HttpStatusCode status, string message) : this(new ApiFault(status, message))
        {
        }

        /// <summary>Gets the API fault resulted from this exception.</summary>
        public ApiFault ApiFault { get; }

        /// <summary>Gets the HTTP status code.</summary>
        public HttpStatusCode StatusCode
        {
            get
            {
                if (Enum.IsDefined(typeof(HttpStatusCode), ApiFault.Status))
                {
                    return (HttpStatusCode)ApiFault.Status;
                }
                return HttpStatusCode.InternalServerError;
            }
        }
    }
}
