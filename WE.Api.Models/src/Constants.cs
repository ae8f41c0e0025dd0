namespace WE.Api.Models
{
    using System;
    using WE.Api.Models.V1.Entities;

    /// <summary>
    /// The constants class.
    /// </summary>
    public static class Constants
    {
        public static class Api
        {
            public const string Pattern = @"(\/api\/v[0-9]+\/.[^/]*)";

        }
        /// <summary>
        /// The authentication schemes.
        /// </summary>
        public static class AuthenticationSchemes
        {
            /// <summary>
            /// The artifact authentication scheme.
            /// </summary>
            public const string Artifact = "Artifact";

            /// <summary>
            /// The bearer authentication scheme.
            /// </summary>
            public const string Bearer = "Bearer";

            /// <summary>
            /// The api key authentication scheme.
            /// </summary>
            public const string Key = "key";
        }

        /// <summary>
        /// The header names.
        /// </summary>
        public static class HeaderNames
        {
            /// <summary>
            /// The "Accept" header name.
            /// </summary>
            public const string Accept = "Accept";

            /// <summary>
            /// The "User-Agent" header name.
            /// </summary>
            public const string UserAgent = "User-Agent";

            /// <summary>
            /// The Api-specific headers.
            /// </summary>
            public static class Api
            {
                /// <summary>
                /// The api x-prefix.
                /// </summary>
                public const string Prefix = "X-API-";

                /// <summary>
                /// The csv export x-prefix.
                /// </summary>
                public const string CsvPrefix = "X-APICSV-";

                /// <summary>
                /// The domain header name.
                /// </summary>
                public const string Domain = "X-API-Domain";

                /// <summary>
                /// The key header name.
                /// </summary>
                public const string Key = "X-API-Key";
            }
        }

        /// <summary>
        /// The HTTP header parameters.
        /// </summary>
        [Obsolete("Please use WE.Api.Models.Constants.HeaderNames.Api instead.")]
        public static class HttpHeaderParameters
        {
            /// <summary>
            /// The API specific header name prefix.
            /// </summary>
            public const string Prefix = "X-API-";

            /// <summary>
            /// The X-API-domain header name.
            /// </summary>
            public const string Domain = "X-API-domain";
        }

        /// <summary>
        /// The media type names.
        /// </summary>
        public static class MediaTypeNames
        {
            /// <summary>
            /// The application media type names.
            /// </summary>
            public static class Application
            {
                /// <summary>
                /// The JSON media type name.
                /// </summary>
                public const string Json = "application/json";

                /// <summary>
                /// The media type name used for JSON Patch requests/responses.
                /// </summary>
                public const string JsonPatch = "application/json-patch+json";
            }
        }

        /// <summary>
        /// The query parameters.
        /// </summary>
        [Obsolete("Please use WE.Api.Models.Constants.QueryStringNames instead.")]
        public static class QueryParameters
        {
            /// <summary>
            /// The domain query parameter name.
            /// </summary>
            public const string Domain = "domain";

            /// <summary>
            /// The key query parameter name.
            /// </summary>
            public const string Key = "key";
        }

        /// <summary>
        /// The query strings names
        /// </summary>
        public static class QueryStringNames
        {
            /// <summary>
            /// The domain query strings name.
            /// </summary>
            public const string Domain = "domain";
            /// <summary>
            /// The Key query strings name.
            /// </summary>
            public const string Key = "key";
        }
    }
}
