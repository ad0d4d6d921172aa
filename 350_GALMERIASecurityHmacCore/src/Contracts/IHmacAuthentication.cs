namespace GALMERIA.Security.Hmac.Core.Contracts
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Creates the HMAC-SHA256 signatures of requests and responses and the content hashes they cover.
    /// </summary>
    public interface IHmacAuthentication
    {
        string CreateRequestSignature(string method, Uri requestUri, string nonce, string provider, string version, IDictionary<string, string> headers, string timestamp, string contentType, string contentHash);

        string CreateResponseSignature(string nonce, string timestamp, string responseData);

        string CreateHashFor(string data);
    }
}
