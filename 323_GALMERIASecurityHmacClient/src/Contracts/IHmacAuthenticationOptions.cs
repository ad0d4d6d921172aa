namespace GALMERIA.Security.Hmac.Client.Contracts
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines authentication options for authenticating messages via HMAC256
    /// </summary>
    public interface IHmacAuthenticationOptions
    {
        /// <summary>
        /// Id of the calling application
        /// </summary>
        string AppId { get; }

        /// <summary>
        /// Key of the calling application
        /// </summary>
        string AppKey { get; }

        /// <summary>
        /// Collection of header names that will be signed. HttpContent headers are always included
        /// </summary>
        HashSet<string> AdditionalSignedHeaderNames { get; }
    }
}
