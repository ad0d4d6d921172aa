namespace GALMERIA.Security.Hmac.Client
{
    using System.Collections.Generic;
    using Contracts;
    
    /// <summary>
    /// Defines authentication options for authenticating messages via HMAC256
    /// </summary>
    public class HmacAuthenticationOptions : IHmacAuthenticationOptions
    {
        /// <summary>
        /// Backing field for AdditionalSignedHeaderNames
        /// </summary>
        private readonly HashSet<string> _headers;

        /// <summary>
        /// Constructs an instance of <see cref="HmacAuthenticationOptions"/>
        /// </summary>
        /// <param name="appId">Id of application used for authentication</param>
        /// <param name="appKey">Key of the application used for authentication</param>
        public HmacAuthenticationOptions(string appId, string appKey)
        {
            AppKey = appKey;
            AppId = appId;
            // The set uses the default case-sensitive comparer, so names differing only in case
            // are kept as separate entries.
            _headers = new HashSet<string>();
        }

        /// <summary>
        /// Id of the calling application
        /// </summary>
        public string AppId { get; }

        /// <summary>
        /// Key of the calling application
        /// </summary>
        public string AppKey { get; }

        /// <summary>
        /// Collection of header names that will be signed. HttpContent headers are always included
        /// </summary>
        public HashSet<string> AdditionalSignedHeaderNames => _headers;

        /// <summary>
        /// Adds a header to the collection that will be signed for <see cref="HmacSecureMessageHandler"/>.
        /// </summary>
        /// <param name="name">Name of header to sign</param>
        public void AddHeaderToSign(string name)
        {
            // Blank names are ignored and duplicates are skipped, so each header name appears in
            // the signed list once.
            if (string.IsNullOrWhiteSpace(name) || _headers.Contains(name))
            {
                return;
            }

            _headers.Add(name);
        }
    }
}
