/*
 * Computes base64 HMAC-SHA256 signatures keyed by the UTF-8 bytes of the app key, and base64
 * SHA-256 content hashes. Request and response signatures both go through Sign over newline-joined
 * text. The constructor rejects a null key, but the app id may be null.
 */
namespace GALMERIA.Security.Hmac.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using Contracts;
    using Helpers;

    /// <summary>
    /// Signs with HMAC-SHA256 keyed by the application key. The request signature covers, one per
    /// line: method, URI, nonce, provider, version, the signed headers ("name:value", ordered by
    /// name), timestamp, content type and content hash. The response signature covers nonce,
    /// timestamp and response body.
    /// </summary>
    public class HmacAuthentication : IHmacAuthentication
    {
        private readonly string _appId;
        private readonly byte[] _key;

        public HmacAuthentication(string appId, string appKey)
        {
            Validate.ArgumentIsNotNull(appKey, nameof(appKey));
            _appId = appId;
            _key = Encoding.UTF8.GetBytes(appKey);
        }

        public string CreateRequestSignature(string method, Uri requestUri, string nonce, string provider, string version, IDictionary<string, string> headers, string timestamp, string contentType, string contentHash)
        {
            // Null headers mean no header lines. Headers are sorted case-insensitively, names are
            // lowercased and values are left unchanged, so {"Date":"x","accept":"y"} becomes
            // "accept:y\ndate:x".
            var signedHeaders = (headers ?? new Dictionary<string, string>())
                .OrderBy(h => h.Key, StringComparer.OrdinalIgnoreCase)
                .Select(h => $"{h.Key.ToLowerInvariant()}:{h.Value}");

            // The actual order is: upper-cased method, absolute URI, app id, nonce, provider,
            // version, the header block, timestamp, content type and content hash. Null fields
            // become empty lines, and an empty header block still leaves one empty line.
            var canonical = string.Join("\n",
                method?.ToUpperInvariant(),
                requestUri?.AbsoluteUri,
                _appId,
                nonce,
                provider,
                version,
                string.Join("\n", signedHeaders),
                timestamp,
                contentType ?? string.Empty,
                contentHash ?? string.Empty);

            return Sign(canonical);
        }

        public string CreateResponseSignature(string nonce, string timestamp, string responseData)
        {
            // A null body is signed as an empty string.
            return Sign(string.Join("\n", nonce, timestamp, responseData ?? string.Empty));
        }

        public string CreateHashFor(string data)
        {
            // Null data is hashed as an empty string; the 32-byte digest encodes to 44 base64
            // characters.
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(data ?? string.Empty)));
        }

        private string Sign(string text)
        {
            // A new HMACSHA256 is created and disposed on each call, so no hash state is shared
            // between calls.
            using (var hmac = new HMACSHA256(_key))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
